/*
 * Runs a three-step tutorial panel. Enabling it starts a two-second countdown in Update, and
 * clicking the first step does nothing until that countdown ends. The second step's click hides
 * that step and asks the ingame manager to show the combat help panel. The third step's click
 * hides it, shows the first step again and resumes the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class FirstCombatHelperPanel : MonoBehaviour
{
    public IngameManager ingameManager;
    public List<GameObject> Steps;

    private bool delayStart;
    private bool delayEnd;
    private float delayTime = 2f;

    void OnEnable()
    {
        delayStart = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (delayStart)
        {
            delayTime -= Time.deltaTime;
            if (delayTime < 0)
            {
                delayStart = false;
                delayEnd = true;
            }
        }
    }

    void Step1Click()
    {
        // Clicks during the first two seconds after enabling are ignored, because Update sets
        // delayEnd only once delayTime drops below zero.
        if (delayEnd)
        {
            Steps[0].SetActive(false);
            Steps[1].SetActive(true);
            Debug.Log("step1");
        }
    }

    void Step2Click()
    {
        Steps[1].SetActive(false);
        ingameManager.CombatHelpPanelOn();
        Debug.Log("step2");
    }

    void Step3Click()
    {
        Steps[2].SetActive(false);
        Steps[0].SetActive(true);
        ingameManager.Resume();
        Debug.Log("step3");
    }
}
