/*
 * Runs the deck tutorial as five gated steps. Each step sets waiting, shows a button, plays a
 * dialog, then polls until the flag clears. Afterwards it hides the button and fires the
 * OnClickTutorial event or a panel message. The flag is cleared either by OnClickButton or by a
 * held press: OnPressButton stamps a deadline, OnReleaseButton cancels it, and LateUpdate clears
 * waiting once the hold outlasts it. Finally COMPLETE is reported, and the response callback fades
 * out and loads main.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Model;

public class Tutorial_04_Deck : Tutorial
{
    public delegate void onClickTutorial(GameObject sender, string param);
    public event onClickTutorial OnClickTutorial;

    public GameObject dialogLayer;
    public UILabel dialogLabel;
    public string[] dialog1;
    public string[] dialog2;
    public string[] dialog3;
    public string[] dialog4;
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public GameObject button4;
    public GameObject dialogLayer2;
    public UILabel dialogLabel2;
    public string[] dialog5;
    public GameObject button5;
    public string[] dialog6;
    public GameObject button6;
    public string[] dialog7;
    public GameObject fadeOut;
    public AudioClip popupSound;

    private bool waiting = false;
    /// <summary>
    /// Press state shared by OnPressButton, OnReleaseButton and LateUpdate. pressTime is a
    /// Time.time deadline and is 0 when nothing is held.
    /// </summary>
    private bool buttonPressed = false;
    private float pressTime = 0.0f;

    void Awake()
    {
        dialogLayer.SetActive(false);
        button1.SetActive(false);
        button2.SetActive(false);
        // Only these four are hidden here; buttons 3 to 6 and dialogLayer2 keep whatever state the
        // scene gives them.
        fadeOut.SetActive(false);
    }

    public override void Play()
    {
        base.Play();
        gameObject.SetActive(true);
        StartCoroutine(PlayTutorial04());
    }

    private IEnumerator PlayTutorial04()
    {
        // waiting is set before the button appears and the dialog plays, so a click during the
        // dialog counts and the loop below then exits at once.
        waiting = true;
        button1.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog1, false));
        while (waiting)
        {
            yield return 0;
        }
        button1.SetActive(false);
        OnClickTutorial(gameObject, "card");

        waiting = true;
        button2.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog2, false));
        while (waiting)
        {
            yield return 0;
        }
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnClickFirstcard");
        button2.SetActive(false);

        waiting = true;
        button3.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog3, false));
        while (waiting)
        {
            yield return 0;
        }
        button3.SetActive(false);
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnApply");

        waiting = true;
        button4.SetActive(true);
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog4));
        while (waiting)
        {
            yield return 0;
        }
        button4.SetActive(false);
        OnClickTutorial(gameObject, "save");

        waiting = true;
        button5.SetActive(true);
        // This step pairs dialog6 with button5; dialog5 is played later on the second dialog
        // layer.
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog6, false));
        while (waiting)
        {
            yield return 0;
        }
        button5.SetActive(false);
        OnClickTutorial(gameObject, "longpress");

        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog7));

        yield return StartCoroutine(PlayDialog(dialogLayer2, dialogLabel2, dialog5));

        // The scene change happens in onInitTutorialUpdateResult, not after this yield, so it
        // depends on the request calling back.
        yield return StartCoroutine(ApiRequestFactory.TutorialStatus(TutorialStatus.COMPLETE).Send<object>(onInitTutorialUpdateResult));
    }

    private void OnPressButton()
    {
        Debug.Log("pressed");
        buttonPressed = true;
        // The deadline is one second after the press. For example, a press at Time.time 12.3
        // qualifies once LateUpdate sees a time above 13.3.
        pressTime = Time.time + 1;
    }

    private void OnReleaseButton()
    {
        Debug.Log("released");
        buttonPressed = false;
        // Releasing before the deadline cancels the hold, so a short tap never clears waiting
        // through this path.
        pressTime = 0;
    }

    private void LateUpdate()
    {
        // buttonPressed is reset inside the check, so one hold fires only once; it then clears
        // waiting just as a click would.
        if (buttonPressed && Time.time > pressTime)
        {
            Debug.Log("checked");
            buttonPressed = false;
            pressed = true;
            waiting = false;
        }
    }

    private void onInitTutorialUpdateResult(object result)
    {
        StartCoroutine(CloseTutorial());
    }

    private IEnumerator CloseTutorial()
    {
        fadeOut.SetActive(true);
        // The half-second delay lets the fade-out show before main loads, this time with no
        // "tutorial" tag.
        yield return new WaitForSeconds(0.5f);

        SceneManager.Instance.GoToScene("main", null);
    }

    private void OnClickButton()
    {
        pressed = true;
        waiting = false;
    }
}
