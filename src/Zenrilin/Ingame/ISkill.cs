using System;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// A combat skill of a deck slot (or an elixir item, or the monster's rage). Init takes the
	/// skill's data; Activate runs it when the player spends its combo points (passive skills act
	/// from Init and are undone by RemovePassive). A skill with a duration shows a buff icon whose
	/// tics call DurationActivate, and whose end calls DeActivate and RemovePassive.
	/// Damage percents are of the player's attack power (150 is one and a half times it); buff
	/// stats are rates (0.15 is 15%).
	/// </summary>
	public abstract class ISkill
	{
		public CombatPlayManager gameManager;
		public CombatSkill combatSkill;
		public int slotNum;
		public string iconSpriteName = "noneSkill";
		public float standbyTime;
		public bool preEffect;
		public bool active;
		public int skillSortOrder;
		public int originalDamage;
		public int addedDamage;
		public int originalHp;
		public int itemCount;
		public GameObject effectPrefab;
		public AudioClip skillSound;
		public AudioSource skillSoundSource;
		public SkillActivateType skillActivateType = SkillActivateType.NONE;

		public virtual void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			Take(gameManager, skill, buttonSlot);
		}

		void Take(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			combatSkill = skill;
			slotNum = buttonSlot;
			standbyTime = 0.5f;
			active = false;
		}

		/// <summary>The common part of a skill's Init: its icon on the pause panel and its sound.</summary>
		protected void InitSkill(CombatPlayManager manager, CombatSkill skill, int buttonSlot, string icon, int sortOrder)
		{
			Take(manager, skill, buttonSlot);
			iconSpriteName = icon;
			skillSortOrder = sortOrder;
			skillSound = Resources.Load<AudioClip>("Sound/CombatSE/SkillSE/se_" + icon);
			if (buttonSlot >= 0 && buttonSlot < manager.pauseSkillIcon.Length)
			{
				manager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = icon;
				manager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = IsPassiveSkill() ? "P" : skill.requireComboCount.ToString();
			}
		}

		public abstract void Activate();
		public abstract void DeActivate();
		public abstract void DurationActivate();
		public abstract void PlayPreEffect();
		public abstract void RemovePassive();
		public abstract void DurationActivateEffect();

		public string GetIconSpriteName() { return iconSpriteName; }
		public bool IsActive() { return active; }
		public bool HavePreEffect() { return preEffect; }
		public float GetStandbyTime() { return standbyTime; }
		public float GetCoolTime() { return (float)combatSkill.coolTime; }
		public int GetRequireComboCount() { return combatSkill.requireComboCount; }
		public int GetOriginHp() { return originalHp; }
		public int GetItemCount() { return itemCount; }

		public virtual bool IsPassiveSkill()
		{
			return combatSkill.skillType == "PASSIVE";
		}

		/// <summary>Seconds the skill's effect lasts: its buff, or its damage over time.</summary>
		public float GetDuration()
		{
			return (float)Math.Max(combatSkill.buffEffectDuration, combatSkill.dotDamageDuration);
		}

		/// <summary>A gem lengthened the duration, so the last tic may be a part of one.</summary>
		public bool IsGemBonusLastTic()
		{
			return combatSkill.gem != null && combatSkill.gem.gemKind == GemKind.GEM_BUFF_DURATION;
		}

		/// <summary>The part of a tic left at the end (a gem's extra fraction of a second).</summary>
		public virtual void DurationActivateLastTic(float part)
		{
		}

		protected PlayerCombatStat Player { get { return gameManager.GetPlayerCombatStat(); } }
		protected EnemyCombatStat Enemy { get { return gameManager.GetEnemyCombatStat(); } }

		/// <summary>That percent of the player's attack power.</summary>
		protected int Damage(double percent)
		{
			return Mathf.RoundToInt(Player.GetAttackPower() * (float)percent / 100f);
		}

		protected void ShowSkillName()
		{
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			if (gameManager.configSFX && skillSound != null)
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
		}

		protected void PlayEffect(GameObject parent)
		{
			if (effectPrefab == null)
				return;
			GameObject effect = NGUITools.AddChild(parent, effectPrefab);
			effect.transform.position = parent.transform.position + new Vector3(0, 0, -0.1f);
		}

		/// <summary>Heals the player by that many HP, up to the most HP; shows it.</summary>
		protected void Heal(int hp)
		{
			int healed = Math.Min(hp, Player.GetMaxHp() - Player.GetCurrentHp(gameManager.integrity));
			if (healed <= 0)
				return;
			Player.SetCurrentHp(gameManager.integrity, Player.GetCurrentHp(gameManager.integrity) + healed);
			gameManager.playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + healed);
			gameManager.ShowPlayerHpLabel();
		}
	}

	/// <summary>An empty skill slot: no icon, nothing to do.</summary>
	public class NoneSkill : ISkill
	{
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			base.Init(gameManager, skill, buttonSlot);
			iconSpriteName = "noneSkill";
		}

		public override bool IsPassiveSkill() { return true; }
		public override void Activate() { }
		public override void DeActivate() { }
		public override void DurationActivate() { }
		public override void PlayPreEffect() { }
		public override void RemovePassive() { }
		public override void DurationActivateEffect() { }
	}
}
