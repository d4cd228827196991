/*
 * A combat skill button that tracks its skill's cooldown and shows whether the skill can be used.
 * Init reads the cooldown and label text. StartCool, StartGlobalCool and DecreaseCoolTime move
 * coolTime, and SetSliderValue or SetSliderValueGlobal redraw the slider. They switch the button
 * between lit (scale 1, alpha 1, highlight playing) and dimmed (scale 0.8, alpha 0.6). Readiness
 * needs a matching phase, a combat phase and enough skill points from the CombatPlayManager on
 * target. Clicked checks the same conditions and defers functionName to LateUpdate, except in the
 * tutorial, where it sends at once.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class SkillButtonScript : MonoBehaviour
    {
        public UISlider slider;
        public UISprite icon;

        public UILabel requirePointLabel;
        public UILabel coolLabel;


        public tk2dSpriteAnimator highlightAnimator;
        public GameObject highlightFade;
        public GameObject usedMark;


        private ISkill skill;

        private float maxTime;
        /// <summary>
        /// Remaining cooldown in seconds; zero means the skill is off cooldown.
        /// </summary>
        private float coolTime;


        /// <summary>
        /// Standby time captured in Init and used as the slider range during a global cooldown.
        /// </summary>
        private float maxGlobalCool;


        
        public GameObject target;
        public string functionName;
        public bool pause;


        /// <summary>
        /// When set, DecreaseCoolTime counts down without showing seconds and redraws through
        /// SetSliderValueGlobal.
        /// </summary>
        public bool isGlobalCool;

        /// <summary>
        /// Nonzero only after StartCool(float), where it replaces maxTime as the slider range until
        /// the slider fills.
        /// </summary>
        private float concurrentCool = 0;

        /// <summary>
        /// Set by Clicked and consumed in LateUpdate, so the skill message goes out once, after
        /// this frame's Update calls.
        /// </summary>
        private bool clicked = false;

        void LateUpdate()
        {
            if (clicked)
            {
                highlightAnimator.gameObject.SetActive(false);
                target.SendMessage(functionName);
                clicked = false;
            }
        }

        public void Init(ISkill iskill)
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            icon.alpha = 0.6f;

            skill = iskill;

            if (!skill.IsPassiveSkill())
            {
                // In a RaidCombatManager, skills 64, 65 and 70 have dotDamageMultiply added to
                // their cooldown.
                if (target.GetComponent<CombatPlayManager>() is RaidCombatManager)
                {
                    if (skill.combatSkill.skillNum == 64 || skill.combatSkill.skillNum == 65 || skill.combatSkill.skillNum == 70)
                    {
                        maxTime = (float)(skill.combatSkill.coolTime + skill.combatSkill.dotDamageMultiply);
                    }
                    else
                    {
                        maxTime = (float)skill.combatSkill.coolTime;
                    }
                    
                }
                else
                {
                    maxTime = (float)skill.combatSkill.coolTime;
                }
            }
            else
            {
                // Passive skills never cool down: maxTime is 1 and the highlight is on from the
                // start.
                maxTime = 1f;
                transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                highlightAnimator.gameObject.SetActive(true);
                highlightAnimator.Play();
                highlightFade.SetActive(true);
            }

            coolTime = 0f;


            // Read once here, whereas StartGlobalCool reads GetStandbyTime again on every call.
            maxGlobalCool = skill.GetStandbyTime();

            isGlobalCool = false;


            // The label is blank for NoneSkill, "P" for other passives, and the combo cost when
            // that is above -1; otherwise the previous text stays.
            if (skill.IsPassiveSkill())
            {
                if (skill is NoneSkill)
                {
                    highlightAnimator.gameObject.SetActive(false);
                    requirePointLabel.text = string.Empty;
                }
                else
                {
                    requirePointLabel.text = "P";
                } 
            }

            else if (skill.combatSkill.requireComboCount > -1)
            {

                requirePointLabel.text = "" + skill.combatSkill.requireComboCount;
            }

            icon.spriteName = skill.GetIconSpriteName();
            slider.sliderValue = 1f;
        }


        void SetSliderValue()
        {
            // This is the fraction elapsed: maxTime 10 with coolTime 4 gives 0.6. Only non-passive
            // paths call this method.
            slider.sliderValue = concurrentCool > 0 ? 1 - coolTime / concurrentCool : 1 - coolTime / maxTime;

            if (slider.sliderValue == 1f)
            {
                // A full slider ends any concurrentCool override.
                concurrentCool = 0f;
                // The phase check compares the usable-phase string with the current phase enum's
                // name, or accepts "ALL".
                if (skill.combatSkill.skillUsablePhase == target.GetComponent<CombatPlayManager>().combatStat.GetCurrentPhase().ToString()
                    || skill.combatSkill.skillUsablePhase == "ALL")
                {
                    if (target.GetComponent<CombatPlayManager>().IsCombatPhase() && target.GetComponent<CombatPlayManager>().GetSkillPoint() >= skill.GetRequireComboCount())
                    {
                        transform.localScale = new Vector3(1f, 1f, 1f);
                        // The fade highlight plays only when the button comes from the dimmed
                        // alpha, not on every ready redraw.
                        if (icon.alpha < 1f)
                        {
                            highlightFade.SetActive(true);
                        }
                        icon.alpha = 1f;

                        highlightAnimator.gameObject.SetActive(true);
                        highlightAnimator.Play();
                        return;

                    }
                }
            }
            // When not ready, the button dims only if it is currently enlarged, so repeated calls
            // change nothing.
            if (transform.localScale.x > 0.8f)
            {
                transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                icon.alpha = 0.6f;
                highlightAnimator.gameObject.SetActive(false);

            }


        }

        void SetSliderValueGlobal()
        {
            // Same readiness logic as SetSliderValue, but over maxGlobalCool, and icon.alpha is
            // left unchanged when the button lights up.
            slider.sliderValue = 1 - coolTime / maxGlobalCool;

            if (slider.sliderValue == 1)
            {
                if (skill.combatSkill.skillUsablePhase == target.GetComponent<CombatPlayManager>().combatStat.GetCurrentPhase().ToString()
                    || skill.combatSkill.skillUsablePhase == "ALL")
                {
                    if (target.GetComponent<CombatPlayManager>().IsCombatPhase() && target.GetComponent<CombatPlayManager>().GetSkillPoint() >= skill.GetRequireComboCount())
                    {
                        transform.localScale = new Vector3(1f, 1f, 1f);
                        if (icon.alpha < 1f)
                        {

                            highlightFade.SetActive(true);
                        }
                        highlightAnimator.gameObject.SetActive(true);

                        highlightAnimator.Play();
                        return;

                    }
                }
            }
            if (transform.localScale.x > 0.8f)
            {
                transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                icon.alpha = 0.6f;
                highlightAnimator.gameObject.SetActive(false);

            }

        }

        public void StartCool()
        {
            if (!skill.IsPassiveSkill())
            {
                coolTime = maxTime;
                // The starting label rounds; later updates use the ceiling.
                coolLabel.text = "" + Mathf.RoundToInt(coolTime);
                SetSliderValue();
            }
        }

        public void StartCool(float val)
        {
            if (!skill.IsPassiveSkill())
            {
                // val becomes both the remaining time and the slider range, so a 4-second value
                // fills the slider over 4 seconds whatever maxTime is.
                concurrentCool = val;
                coolTime = val;
                coolLabel.text = "" + Mathf.RoundToInt(coolTime);
                SetSliderValue();
            }
        }


        public void StartGlobalCool()
        {
            if (!skill.IsPassiveSkill())
            {
                // This only lengthens the cooldown: a button already cooling for longer than the
                // standby time keeps its own cooldown and stays out of global mode.
                if (coolTime < skill.GetStandbyTime())
                {
                    highlightAnimator.gameObject.SetActive(false);
                    isGlobalCool = true;
                    coolTime = skill.GetStandbyTime();
                }
            }
        }

        public float GetCurrentCoolTime()
        {
            return coolTime;
        }

        public void ResetCoolTime()
        {
            if (!skill.IsPassiveSkill())
            {
                coolTime = 0f;
                coolLabel.text = " ";
                // Reset and disable stop the label blink that starts below 3 seconds.
                coolLabel.gameObject.GetComponent<TweenAlpha>().Reset();
                coolLabel.gameObject.GetComponent<TweenAlpha>().enabled = false;
                SetSliderValue();
            }
        }


        public void DecreaseCoolTime(float time)
        {
            if (!skill.IsPassiveSkill())
            {
                if (!isGlobalCool)
                {
                    if (coolTime - time > 0f)
                    {
                        // coolTime 3.1 minus 0.2 is 2.9: the ceiling changes from 4 to 3 and the
                        // label shows 3. Since 2.9 is under 3, the blink tween starts if it is not
                        // already running.
                        int prevTime = Mathf.CeilToInt(coolTime);
                        coolTime -= time;
                        if (prevTime != Mathf.CeilToInt(coolTime))
                        {
                            coolLabel.text = "" + Mathf.CeilToInt(coolTime);

                            if (!coolLabel.gameObject.GetComponent<TweenAlpha>().enabled && coolTime < 3f)
                            {
                                coolLabel.gameObject.GetComponent<TweenAlpha>().Play(true);
                            }
                        }
                    }
                    else
                    {
                        coolTime = 0f;
                        coolLabel.text = " ";
                        coolLabel.gameObject.GetComponent<TweenAlpha>().Reset();
                        coolLabel.gameObject.GetComponent<TweenAlpha>().enabled = false;
                    }
                    SetSliderValue();
                }
                else
                {
                    // The global countdown does not show seconds. Reaching zero blanks the label
                    // and clears isGlobalCool, so the next decrease takes the normal path.
                    if (coolTime - time > 0f)
                    {
                        coolTime -= time;
                    }
                    else
                    {
                        coolTime = 0f;
                        coolLabel.text = " ";
                        coolLabel.gameObject.GetComponent<TweenAlpha>().Reset();
                        coolLabel.gameObject.GetComponent<TweenAlpha>().enabled = false;
                        isGlobalCool = false;
                        
                    }
                    SetSliderValueGlobal();
                }
            }
        }

        public void DisableButton()
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            icon.alpha = 0.6f;
            highlightAnimator.gameObject.SetActive(false);
        }

        public void Clicked()
        {
            // Tutorial mode skips the pause, phase, point and cooldown checks and acts only at
            // playStep 24 or 28.
            if (target.GetComponent<CombatPlayManager>().isTutorial)
            {
                if (skill.GetIconSpriteName() != "noneSkill" && !skill.IsPassiveSkill())
                {
                    if (target.GetComponent<CombatPlayManager>().tutorialObject.GetComponent<CombatTutorial>().playStep == 24
                     || target.GetComponent<CombatPlayManager>().tutorialObject.GetComponent<CombatTutorial>().playStep == 28)
                    {
                        transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                        icon.alpha = 0.6f;
                        highlightAnimator.gameObject.SetActive(false);

                        // The collider is turned off so the button cannot be pressed again, and
                        // nothing here re-enables it. The message is sent immediately rather than
                        // in LateUpdate.
                        gameObject.GetComponent<BoxCollider>().enabled = false;
                        target.SendMessage(functionName);
                    }
                }
            }
            else
            {
                // An empty slot ("noneSkill") or a passive skill never fires. The skill must also
                // have coolTime at zero or less, which also blocks it during a global cooldown.
                if (!pause && skill.GetIconSpriteName() != "noneSkill" && !skill.IsPassiveSkill())
                {
                    if (skill.combatSkill.skillUsablePhase == target.GetComponent<CombatPlayManager>().combatStat.GetCurrentPhase().ToString()
                        || skill.combatSkill.skillUsablePhase == "ALL")
                    {
                        if (target.GetComponent<CombatPlayManager>().IsCombatPhase() && target.GetComponent<CombatPlayManager>().GetSkillPoint() >= skill.GetRequireComboCount())
                        {
                            if (coolTime <= 0)
                            {
                                clicked = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lights the button without any readiness checks.
        /// </summary>
        public void TutorialButtonOn()
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
            icon.alpha = 1f;
            highlightAnimator.gameObject.SetActive(true);
            highlightAnimator.Play();


        }


        public void UsedMarkOn()
        {
            usedMark.SetActive(true);
        }

        public void UsedMarkOff()
        {
            usedMark.SetActive(false);
        }
    }
}
