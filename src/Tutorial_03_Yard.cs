/*
 * Walks the player through a fixed chain of yard-screen steps. Each step shows one button and
 * waits until Proceed or OnClickButton clears waiting. It then hides the button and triggers the
 * next screen action, either through the OnClickTutorial event or by sending a message to a
 * sibling MonsterInventoryPanel. After the last dialog it reports the DECK status and returns to
 * the main scene.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Model;

public class Tutorial_03_Yard : Tutorial
{
    public delegate void onClickTutorial(GameObject sender, string param);
    public event onClickTutorial OnClickTutorial;

    public GameObject dialogLayer;
    public UILabel dialogLabel;
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public GameObject button4;
    public GameObject button5;
    public string[] dialog1;
    public string[] dialog2;
    public string[] dialog3;
    public GameObject highlight1;
    public GameObject highlight2;

    private bool waiting;

    void Awake()
    {
        dialogLayer.SetActive(false);
        button1.SetActive(false);
        button2.SetActive(false);
        button3.SetActive(false);
        button4.SetActive(false);
        button5.SetActive(false);
        highlight1.SetActive(false);
        highlight2.SetActive(false);
    }

    public override void Play()
    {
        // Assigned before base.Play() runs; the other tutorials leave resetHeader untouched.
        resetHeader = false;
        base.Play();
        gameObject.SetActive(true);
        StartCoroutine(PlayTutorial03());
    }

    private IEnumerator PlayTutorial03()
    {
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog1));
        button1.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        button1.SetActive(false);
        // A subscriber must be attached by this point, since raising an event with no handlers
        // throws.
        OnClickTutorial(gameObject, "card");

        button2.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        button2.SetActive(false);
        // The panel is found by name under this object's parent, so both must share that parent.
        // SendMessage calls the named method on the components of that object.
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnClickFirstcard");

        button3.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        button3.SetActive(false);
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnApply");
        highlight1.SetActive(true);
        // Keeps highlight1 visible for a fixed one-second pause before the second dialog.
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog2));
        highlight1.SetActive(false);
        button4.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        button4.SetActive(false);
        OnClickTutorial(gameObject, "essence");

        button5.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        button5.SetActive(false);
        OnClickTutorial(gameObject, "gather");

        highlight2.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog3));
        highlight2.SetActive(false);

        // Waits for the status request to finish before changing scene; no result callback is
        // given. DECK is the status that makes Tutorial_01_Main pick its combat-button sequence.
        yield return StartCoroutine(ApiRequestFactory.TutorialStatus(TutorialStatus.DECK).Send<object>(null));

        SceneManager.Instance.GoToScene("main", "tutorial");
    }

    private void Proceed()
    {
        waiting = false;
    }

    private void OnClickButton()
    {
        waiting = false;
    }
}
