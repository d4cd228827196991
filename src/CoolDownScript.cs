/*
 * Drives a cooldown slider. Update counts coolTime down from coolTimeMax and fills the slider, and
 * OnPress sends funcName to Target only once the cooldown has passed. IsUseSkill or StartCool
 * restart it, Stop and pause freeze it, and ResetCoolTime makes it ready at once.
 */
using UnityEngine;

public class CoolDownScript : MonoBehaviour {

    public float coolTimeMax = 0;

    public float coolTime = -1;

    UISlider slider;

    public GameObject Target;
    public string funcName;

    bool isActive = false;

    bool stop = false;

    public bool pause = false;
    // Use this for initialization
    void Start()
    {
        slider = GetComponent<UISlider>();

        // The button starts in cooldown, so it is not ready until a full coolTimeMax has elapsed.
        coolTime = coolTimeMax;
    }

    // Update is called once per frame
    void Update()
    {
        if (!pause)
        {
            if (coolTime > 0)
            {
                if (!stop)
                {
                    coolTime -= Time.deltaTime;

                    // This is the fraction elapsed: coolTimeMax 10 and coolTime 4 give 0.6.
                    float decVal = 1f - coolTime / coolTimeMax;

                    slider.sliderValue = decVal;
                }
            }
            else
            {
                if (isActive)
                    isActive = false;
            }
        }
    }
    public bool IsUseSkill()
    {
        // Ready means strictly below zero, as left by ResetCoolTime's -1 or by the last Update
        // step overshooting zero.
        if (coolTime < 0)
        {
            coolTime = coolTimeMax;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnPress(bool isDown)
    {
        if (isDown && !isActive)
        {
            if (coolTime < 0)
            {
                Target.SendMessage(funcName);
            }
            else
            {
                slider.sliderValue = 1;
            }
        }
        else
        {
            slider.sliderValue = 1;
        }
    }

    public void SetMaxCoolTime(float val)
    {
        coolTimeMax = val;
    }

    public void StartCool()
    {
        coolTime = coolTimeMax;

        isActive = true;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public void Stop()
    {
        stop = true;
    }
    public void Continue()
    {
        stop = false;
    }
    public void ResetCoolTime()
    {
        coolTime = -1;
        isActive = false;
        stop = false;
        slider.sliderValue = 1;
    }
}
