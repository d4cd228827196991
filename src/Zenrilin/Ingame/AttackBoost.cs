/*
 * Two player skills that change attack power. AttackBoost is passive: Init raises attack at once
 * and RemovePassive restores it, while its activation methods do nothing. AttackPowerIncrease is
 * triggered: Init only records the base attack, Activate adds a bonus on top of the current value
 * and DeActivate subtracts exactly that bonus. Both show their icon in the pause skill slot and
 * the buff icon panel.
 */
using UnityEngine;
using Zenrilin;
using Zenrilin.Support;
using Zenrilin.Model;

namespace Zenrilin.Ingame{
    public class AttackBoost : ISkill{
        public AttackBoost():base(){}

        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            combatSkill = skill;
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_19";
            if (combatSkill.skillNum == 63)
            {
                iconSpriteName = "skill_icon_39";
            }
            preEffect = false;

            this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
            this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = "P";
            
			slotNum = buttonSlot;

            //데미지 차이
            originalDamage = gameManager.GetPlayerCombatStat().GetAttackPower();
            // In a RaidCombatManager, skill 63 adds dotDamageMultiply to the multiplier: attack
            // 1000 with buffEffectStat 0.2 and dotDamageMultiply 0.1 becomes 1300, where the other
            // branch gives 1200.
            if (this.gameManager is RaidCombatManager && combatSkill.skillNum == 63)
            {
                gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(originalDamage + originalDamage * (float)(combatSkill.buffEffectStat+combatSkill.dotDamageMultiply)));
            }
            else
            {
                gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(originalDamage + originalDamage * (float)combatSkill.buffEffectStat));
			}
            skillSortOrder = 119;

			this.gameManager.SetSkillOption(iconSpriteName);
            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
            active = false;
        }

        public override void Activate()
        {
        }


        public override void DeActivate()
        {
        }


        public override void DurationActivate(){}

        public override void PlayPreEffect(){}

        public override void RemovePassive(){
            gameManager.GetPlayerCombatStat().SetAttackPower(originalDamage);
            gameManager.ReleaseSkillOption(iconSpriteName);
            gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
        }

        public override void DurationActivateEffect(){}
    }

    public class AttackPowerIncrease : ISkill {
        public AttackPowerIncrease():base(){}

        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            combatSkill = skill;
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_03";
            if (skill.skillNum == 60)
            {
                iconSpriteName = "skill_icon_36";
            }
            preEffect = false;

            this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
            // The slot label shows the combo count the skill requires, where the passive shows
            // "P".
            this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();

            slotNum = buttonSlot;
            effectPrefab = Resources.Load<GameObject>("Ingame/Skill/AttackPowerIncrease");

            // Base attack at Init; the bonus is always a fraction of this, not of the attack at
            // activation time.
            originalDamage = gameManager.playerCombatStat.GetAttackPower();

            skillSortOrder = 3;
            active = false;
        }

        public override void Activate()
        {

            // E.g. base 1000 and buffEffectStat 0.3 give 300, added to the current attack, so 1200
            // becomes 1500.
            addedDamage = Mathf.RoundToInt(originalDamage * (float)combatSkill.buffEffectStat);
            gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(gameManager.playerCombatStat.GetAttackPower() + addedDamage));
            gameManager.SetSkillOption(iconSpriteName);
            gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

            gameManager.skillNameEffectLabel.text = combatSkill.skillName;
            gameManager.skillNameEffect.SetActive(true);

            // The effect is spawned under padDisplayPanel and shifted -0.1 on z relative to it.
            GameObject a = NGUITools.AddChild(gameManager.padDisplayPanel, effectPrefab);
            a.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0, 0, -0.1f);
            active = true;
        }

        public override void DeActivate()
        {
            // Only the recorded bonus is removed, leaving other modifiers in place; zeroing it
            // makes a second DeActivate subtract nothing.
            if (addedDamage > 0)
                gameManager.GetPlayerCombatStat().SetAttackPower(gameManager.GetPlayerCombatStat().GetAttackPower() - addedDamage);
            addedDamage = 0;
            gameManager.ReleaseSkillOption(iconSpriteName);
            gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
            active = false;
        }

        public override void DurationActivate(){}

        public override void PlayPreEffect(){}

        public override void RemovePassive()
        {
        }

        public override void DurationActivateEffect(){}
    }
}
