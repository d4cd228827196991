/*
 * Chooses one of three scripted tutorial sequences from the player's stored tutorial status and
 * runs it as a coroutine. Each sequence ends in a scene change tagged "tutorial". Steps pause by
 * polling the shared waiting flag every frame. The OnClick handlers or the gift popup's callback
 * clear that flag, so a sequence moves on only after that event. Awake hides every dialog layer
 * and button, so each sequence reveals only its own.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

public class Tutorial_01_Main : Tutorial
{
    public GameObject dialogLayer;
    public UILabel dialogLabel;
    public string[] dialog1;
    public string[] dialog2;
    public AudioClip popupSound;
    public GameObject gachaButton;
    public string[] dialog3;
    public GameObject yardButton;
    public string[] dialog4;
    public GameObject dialogLayer2;
    public UILabel dialogLabel2;
    public GameObject combatButton;

    private bool waiting;

    void Awake()
    {
        dialogLayer.SetActive(false);
        gachaButton.SetActive(false);
        yardButton.SetActive(false);
        dialogLayer2.SetActive(false);
        combatButton.SetActive(false);
    }

    public override void Play()
    {
        base.Play();
        gameObject.SetActive(true);

        // Any status other than YARD or DECK falls through to the first sequence.
        Player player = SessionUtil.FindPlayer();
        if (player.tutorialStatus == TutorialStatus.YARD)
        {
            StartCoroutine(PlayTutorial03());
        }
        else if (player.tutorialStatus == TutorialStatus.DECK)
        {
            StartCoroutine(PlayTutorial04());
        }
        else
        {
            StartCoroutine(PlayTutorial01());
        }
    }

    private IEnumerator PlayTutorial01()
    {
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog1));

        waiting = true;
        if (popupSound != null)
            NGUITools.PlaySound(popupSound);
        Player player = SessionUtil.FindPlayer();
        // Grants 500 gacha points locally and shows the same number in the header, but only when
        // both the scene manager and the header exist.
        player.gatcharPoint = 500;
        if( SceneManager.Instance != null && 
            SceneManager.Instance.HeaderPanel != null )
        {
            SceneManager.Instance.HeaderPanel.GachaPanel.SetValue(500);
        }
            

        // The callback clears waiting when the gift popup finishes, which ends the loop below.
        SceneManager.Instance.Popup<GiftPopup>("GiftPopup").ShowGift("tutorial", delegate ()
        {
            waiting = false;
        });
        while (waiting)
        {
            yield return 0;
        }

        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog2));

        // The button is shown only after the dialog, and waiting is set right after. The loop then
        // holds until OnClickGacha clears it.
        gachaButton.SetActive(true);
        waiting = true;

        while (waiting)
        {
            yield return 0;
        }

        SceneManager.Instance.GoToScene("gacha", "tutorial");
    }

    private IEnumerator PlayTutorial03()
    {
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog3));
        yardButton.SetActive(true);
        waiting = true;

        while (waiting)
        {
            yield return 0;
        }

        SceneManager.Instance.GoToScene("yard", "tutorial");
    }

    private IEnumerator PlayTutorial04()
    {
        // Here waiting is set and the combat button shown before the dialog plays. A click during
        // the dialog therefore already counts, and the loop below then exits at once.
        waiting = true;
        combatButton.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer2, dialogLabel2, dialog4, false));
        while (waiting)
        {
            yield return 0;
        }
        SceneManager.Instance.GoToScene("theme", "tutorial");
    }

    /// <summary>
    /// Also sets the inherited pressed member; the gacha and yard handlers clear only waiting.
    /// </summary>
    private void OnClickCombat()
    {
        waiting = false;
        pressed = true;
    }

    private void OnClickGacha()
    {
        waiting = false;
    }

    private void OnClickYard()
    {
        waiting = false;
    }
}
