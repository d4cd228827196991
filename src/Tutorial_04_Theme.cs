/*
 * Shows the deck button, plays a single dialog, and loads the deck scene tagged "tutorial" once
 * OnClickCombat clears waiting. The flag is set before the dialog, so a click during it already
 * counts.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Model;

public class Tutorial_04_Theme : Tutorial
{
    public GameObject dialogLayer;
    public UILabel dialogLabel;
    public string[] dialog1;
    public GameObject deckButton;

    private bool waiting;

    void Awake()
    {
        dialogLayer.SetActive(false);
        deckButton.SetActive(false);
    }

    public override void Play()
    {
        base.Play();
        gameObject.SetActive(true);
        StartCoroutine(PlayTutorial04());
    }

    private IEnumerator PlayTutorial04()
    {
        waiting = true;
        deckButton.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog1, false));
        while (waiting)
        {
            yield return 0;
        }

        SceneManager.Instance.GoToScene("deck", "tutorial");
    }

    private void OnClickCombat()
    {
        // Also sets the inherited pressed member.
        pressed = true;
        waiting = false;
    }
}
