using System;
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Model;

/// <summary>
/// The gacha steps of the first-run tutorial: each banner, once tapped, is handed to the gacha
/// screen, which calls Proceed when its part is done. At the end the server saves YARD and the
/// main scene resumes the tutorial there.
/// </summary>
public class Tutorial_02_Gacha : Tutorial
{
    public event EventHandler OnClickTutorialBanner1;
    public event EventHandler OnClickTutorialBanner2;

    public GameObject dialogLayer;
    public UILabel dialogLabel;
    public GameObject banner1;
    public GameObject banner2;
    public string[] dialog1;
    public string[] dialog2;
    public string[] dialog3;

    private bool waiting;

    void Awake()
    {
        dialogLayer.SetActive(false);
        banner1.SetActive(false);
        banner2.SetActive(false);
    }

    public override void Play()
    {
        // The gacha screen sets the header itself.
        resetHeader = false;
        base.Play();
        gameObject.SetActive(true);
        StartCoroutine(PlayTutorial02());
    }

    private IEnumerator PlayTutorial02()
    {
        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog1));
        yield return StartCoroutine(WaitBanner(banner1, OnClickTutorialBanner1));

        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog2));
        yield return StartCoroutine(WaitBanner(banner2, OnClickTutorialBanner2));

        yield return StartCoroutine(PlayDialog(dialogLayer, dialogLabel, dialog3));

        yield return StartCoroutine(ApiRequestFactory.TutorialStatus(TutorialStatus.YARD).Send<object>(null));

        SceneManager.Instance.GoToScene("main", "tutorial");
    }

    /// <summary>Shows the banner until it is tapped, then waits for the screen's Proceed.</summary>
    private IEnumerator WaitBanner(GameObject banner, EventHandler handler)
    {
        banner.SetActive(true);
        waiting = true;
        while (waiting)
        {
            yield return 0;
        }
        banner.SetActive(false);

        waiting = true;
        if (handler != null)
            handler(this, EventArgs.Empty);
        while (waiting)
        {
            yield return 0;
        }
    }

    public void Proceed()
    {
        waiting = false;
    }

    private void OnClickBanner()
    {
        waiting = false;
    }
}
