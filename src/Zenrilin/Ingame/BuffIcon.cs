/*
 * A single buff icon that shows a skill's sprite and remaining time. Init sets maxTime from the
 * skill type (the duration for ACTIVE, otherwise 1) and sets the label text. For ACTIVE skills,
 * DecreaseDurationTime counts down and sends ticFunctionName to target on each whole-second step.
 * Through SetSliderValue it sends endFunctionName when time runs out, and both messages carry the
 * skill's slotNum.
 */
using UnityEngine;
using Zenrilin.Ingame;

namespace Zenrilin.Ingame
{
    public class BuffIcon : MonoBehaviour
    {

        public BuffIconManager manager;

        public UISlider slider;
        public UISprite icon;

        public GameObject highlight;
        public GameObject highlightAnimator;

        public UILabel durationLabel;

        public ISkill skill;

        private float maxTime;
        private float durationTime;

        public GameObject target;

        public string endFunctionName;
        public string ticFunctionName;

        public void Init(ISkill iskill)
        {
            skill = iskill;

            if (skill.combatSkill.skillType == "ACTIVE")
            {
                maxTime = skill.GetDuration();
                durationLabel.text = "" + skill.GetDuration();
            }
            else if (skill.combatSkill.skillType == "ITEM")
            {
                // ITEM icons do not count down. The label shows the item count when it is positive
                // and is blank otherwise.
                maxTime = 1;

                if (skill.GetItemCount() > 0)
                {
                    durationLabel.text = "" + skill.GetItemCount();
                }
                else
                {
                    durationLabel.text = string.Empty;
                }
            }
            else
            {
                maxTime = 1;
                durationLabel.text = string.Empty;
            }

            durationTime = maxTime;

            icon.spriteName = skill.GetIconSpriteName();
            slider.sliderValue = 1f;
        }

        void SetSliderValue()
        {
            slider.sliderValue = durationTime / maxTime;

            // An empty slider means the buff has expired; the end message is sent only when both
            // target and skill are set.
            if (slider.sliderValue == 0f)
            {
                if (target != null && skill != null)
                {
                    // Passes on the fractional part of maxTime when it exceeds 0.1, so maxTime 5.5
                    // gives 0.5.
                    if (skill.IsGemBonusLastTic() && maxTime - Mathf.FloorToInt(maxTime) > 0.1f)
                    {
                        skill.DurationActivateLastTic(maxTime - Mathf.FloorToInt(maxTime));
                    }
                    target.SendMessage(endFunctionName, skill.slotNum);
                }
            }
        }

        public void StartDuration()
        {
            if (skill.combatSkill.skillType == "ACTIVE")
            {
                durationTime = maxTime;
                SetSliderValue();
            }
        }

        public void DecreaseDurationTime(float time)
        {
            if (skill.combatSkill.skillType == "ACTIVE")
            {
                if (durationTime - time > 0f)
                {
                    // Tics fire on whole-second crossings: durationTime 3.2 minus 0.5 is 2.7, the
                    // ceiling goes from 4 to 3, the label shows 3, and a tic is sent.
                    int prevTime = Mathf.CeilToInt(durationTime);
                    durationTime -= time;
                    if (prevTime != Mathf.CeilToInt(durationTime))
                    {
                        durationLabel.text = "" + Mathf.CeilToInt(durationTime);
                        target.SendMessage(ticFunctionName, skill.slotNum);
                    }
                }
                else
                {
                    // The final step clamps to zero and sends one last tic; the SetSliderValue
                    // call below then sends the end message.
                    durationTime = 0f;
                    durationLabel.text = "0";
                    target.SendMessage(ticFunctionName, skill.slotNum);
                }
                SetSliderValue();
            }
        }

        public void HighLighting()
        {
            highlight.SetActive(true);
            highlightAnimator.SetActive(true);
            highlightAnimator.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(1);
            
        }

        public void HighLightEnd()
        {
            highlight.SetActive(false);
            highlightAnimator.SetActive(false);
        }

        public bool SkillNumCheck(string val)
        {
            if (icon.spriteName == val)
                return true;
            else
                return false;
        }

        public void SetItemCount(int val)
        {
            durationLabel.text = "" + val;
        }
    }
}
