using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// A skill that acts once when it is used, with its effect on the pad panel.
	/// </summary>
	public abstract class InstantSkill : ISkill
	{
		protected void InitInstant(CombatPlayManager manager, CombatSkill skill, int buttonSlot, string icon, int sortOrder, string effect)
		{
			InitSkill(manager, skill, buttonSlot, icon, sortOrder);
			effectPrefab = effect == null ? null : Resources.Load<GameObject>("Ingame/Skill/" + effect);
		}

		public override void Activate()
		{
			ShowSkillName();
			PlayEffect(gameManager.padDisplayPanel);
			Act();
		}

		protected abstract void Act();

		public override void DeActivate() { active = false; }
		public override void DurationActivate() { }
		public override void PlayPreEffect() { }
		public override void RemovePassive() { }
		public override void DurationActivateEffect() { }
	}

	/// <summary>
	/// A skill that holds an option of the fight (see the fight's skillOpt) while its buff icon
	/// runs; On and Off do what more it does.
	/// </summary>
	public abstract class BuffSkill : ISkill
	{
		protected string option;

		protected void InitBuff(CombatPlayManager manager, CombatSkill skill, int buttonSlot, string icon, int sortOrder, string option)
		{
			InitSkill(manager, skill, buttonSlot, icon, sortOrder);
			this.option = option;
		}

		protected virtual GameObject IconPanel { get { return gameManager.playerBuffIconPanel; } }

		public override void Activate()
		{
			ShowSkillName();
			if (option != null)
				gameManager.SetSkillOption(option);
			IconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			active = true;
			On();
		}

		public override void DeActivate()
		{
			if (!active)
				return;
			active = false;
			if (option != null)
				gameManager.ReleaseSkillOption(option);
			IconPanel.SendMessage("ResetBuffIcon", slotNum, SendMessageOptions.DontRequireReceiver);
			Off();
		}

		protected virtual void On() { }
		protected virtual void Off() { }

		public override void DurationActivate() { }
		public override void PlayPreEffect() { }
		public override void RemovePassive() { }
		public override void DurationActivateEffect() { }
	}

	/// <summary>
	/// A skill that acts from Init for the whole fight (shown with a "P") until RemovePassive.
	/// </summary>
	public abstract class PassiveSkill : ISkill
	{
		protected string option;

		protected void InitPassive(CombatPlayManager manager, CombatSkill skill, int buttonSlot, string icon, int sortOrder, string option)
		{
			InitSkill(manager, skill, buttonSlot, icon, sortOrder);
			this.option = option;
			if (option != null)
				gameManager.SetSkillOption(option);
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			Apply();
		}

		public override bool IsPassiveSkill() { return true; }

		protected virtual void Apply() { }
		protected virtual void Undo() { }

		public override void RemovePassive()
		{
			if (option != null)
				gameManager.ReleaseSkillOption(option);
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum, SendMessageOptions.DontRequireReceiver);
			Undo();
		}

		public override void Activate() { }
		public override void DeActivate() { }
		public override void DurationActivate() { }
		public override void PlayPreEffect() { }
		public override void DurationActivateEffect() { }
	}

	/// <summary>A missile at the monster: instant damage.</summary>
	public class Missile : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_01", 1, "Missile");
		}

		protected override void Act() { gameManager.DamageToEnemy(Damage(combatSkill.instantDamagePercent)); }
	}

	/// <summary>The blood bomb: instant damage, with the bomb effect.</summary>
	public class BloodBomb : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_04", 4, "BloodBomb");
			preEffect = true;
		}

		public override void PlayPreEffect() { PlayEffect(gameManager.monsterMoveManager.gameObject); }

		public override void Activate()
		{
			ShowSkillName();
			Act();
		}

		protected override void Act() { gameManager.DamageToEnemy(Damage(combatSkill.instantDamagePercent)); }
	}

	/// <summary>Damage to the monster over time: each tic of its icon takes the dot percent.</summary>
	public abstract class DamageOverTimeSkill : BuffSkill
	{
		protected override GameObject IconPanel { get { return gameManager.enemyDebuffIconPanel; } }

		protected override void On()
		{
			if (combatSkill.instantDamagePercent > 0)
				gameManager.DamageToEnemy(Damage(combatSkill.instantDamagePercent));
		}

		public override void DurationActivate()
		{
			if (active)
				gameManager.DamageToEnemyNoEffect(Damage(combatSkill.dotDamagePercent));
		}

		public override void DurationActivateLastTic(float part)
		{
			if (active)
				gameManager.DamageToEnemyNoEffect(Mathf.RoundToInt(Damage(combatSkill.dotDamagePercent) * part));
		}
	}

	public class Poison : DamageOverTimeSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_02", 2, null);
		}
	}

	/// <summary>A fire ball: instant damage, then burning.</summary>
	public class FireBall : DamageOverTimeSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_11", 11, null);
		}
	}

	/// <summary>An ice ball: instant damage, then frost.</summary>
	public class IceBall : DamageOverTimeSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_12", 12, null);
		}
	}

	/// <summary>Lightning: instant damage, and for its time a touch that misses is no miss.</summary>
	public class SummonLightning : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_07", 7, "SummonLightning");
		}

		protected override void On() { gameManager.DamageToEnemy(Damage(combatSkill.instantDamagePercent)); }
	}

	/// <summary>Drains the monster's blood: instant damage, and the player heals by a part of it.</summary>
	public class BloodSucking : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_33", 33, null);
		}

		protected override void Act()
		{
			int damage = Damage(combatSkill.instantDamagePercent);
			gameManager.DamageToEnemy(damage);
			Heal(Mathf.RoundToInt(damage * (float)combatSkill.buffEffectStat));
		}
	}

	/// <summary>A heal of a part of the player's most HP.</summary>
	public class Heal : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_34", 34, null);
		}

		protected override void Act()
		{
			Heal(Mathf.RoundToInt(Player.GetMaxHp() * (float)combatSkill.buffEffectStat));
			gameManager.playerHealParticle.Play();
		}
	}

	/// <summary>A prank: damage between half and one and a half times its percent.</summary>
	public class TrollTroll : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_35", 35, null);
		}

		protected override void Act()
		{
			gameManager.DamageToEnemy(Mathf.RoundToInt(Damage(combatSkill.instantDamagePercent) * Random.Range(0.5f, 1.5f)));
		}
	}

	/// <summary>Converts a part of the player's HP into skill points.</summary>
	public class HPToSkillCount : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_26", 26, null);
		}

		protected override void Act()
		{
			int hp = Mathf.Min(Player.GetCurrentHp(gameManager.integrity) - 1, Mathf.RoundToInt(Player.GetMaxHp() * (float)combatSkill.buffEffectStat));
			if (hp <= 0)
				return;
			Player.SetCurrentHp(gameManager.integrity, Player.GetCurrentHp(gameManager.integrity) - hp);
			gameManager.ShowPlayerHpLabel();
			int points = Mathf.Max(1, Mathf.RoundToInt((float)combatSkill.instantDamagePercent / 10f));
			GameObject label = NGUITools.AddChild(gameManager.padDisplayPanel, Resources.Load<GameObject>("Ingame/Skill/HPToSkillCountEffectLabel"));
			label.GetComponent<HPToSkillPointEffect>().SetLabelText("+" + points);
			gameManager.AddSkillCount(points);
		}
	}

	/// <summary>Every pad up on the grid breaks.</summary>
	public class PadDelete : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_05", 5, null);
		}

		protected override void Act()
		{
			foreach (Pad p in gameManager.padsList)
				p.DeletePadByType();
		}
	}

	/// <summary>
	/// A chain explosion along the grid (6 columns): the pads in line with the first pad up break.
	/// </summary>
	public abstract class ChainExplosion : InstantSkill
	{
		protected abstract bool InLine(int row, int col, int padRow, int padCol);

		protected override void Act()
		{
			Pad first = gameManager.padsList.Find(p => p.IsLive());
			if (first == null)
				return;
			gameManager.SetPadDeleteOption("ChainExplosion");
			foreach (Pad p in gameManager.padsList)
				if (InLine(first.mIndex / 6, first.mIndex % 6, p.mIndex / 6, p.mIndex % 6))
					p.DeletePadByType();
			gameManager.SetPadDeleteOption(string.Empty);
		}
	}

	public class ChainExplosionVertical : ChainExplosion
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_08", 8, null);
		}

		protected override bool InLine(int row, int col, int padRow, int padCol) { return col == padCol; }
	}

	public class ChainExplosionHorizon : ChainExplosion
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_09", 9, null);
		}

		protected override bool InLine(int row, int col, int padRow, int padCol) { return row == padRow; }
	}

	public class ChainExplosionCross : ChainExplosion
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_10", 10, null);
		}

		protected override bool InLine(int row, int col, int padRow, int padCol) { return row == padRow || col == padCol; }
	}

	/// <summary>The defence pads up on the grid break (the monster's attack is cut short).</summary>
	public class DecreaseDefenceTime : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_14", 14, "DecreaseDefenceTime");
		}

		protected override void Act()
		{
			foreach (Pad p in gameManager.padsList)
				if (p.IsLive() && p.phaseType == Phase.DEFENCE)
					p.DeletePadByType();
		}
	}

	/// <summary>The special pads up on the grid become plain ones.</summary>
	public class DecreaseSpecialPad : InstantSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitInstant(manager, skill, buttonSlot, "skill_icon_24", 24, null);
		}

		protected override void Act()
		{
			foreach (Pad p in gameManager.padsList)
				if (p.IsLive() && p.padType != PadType.SLICE)
					p.padType = PadType.NORMAL;
		}
	}

	/// <summary>For its time a touch clears every pad near it (see TouchMasterActivate).</summary>
	public class TouchMaster : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, skill.skillNum == 61 ? "skill_icon_37" : "skill_icon_06", 6, "TouchMaster");
		}
	}

	/// <summary>For its time the pads break themselves as soon as they can be touched.</summary>
	public class PadLightning : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_13", 13, "PadLightning");
		}

		protected override void On() { gameManager.SetPadDeleteOption("PadLightning"); }
		protected override void Off() { gameManager.SetPadDeleteOption(string.Empty); }
	}

	/// <summary>For its time the monster's hits do no damage (skill 70 always).</summary>
	public class Invincibility : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, skill.skillNum == 70 ? "skill_icon_46" : "skill_icon_15", 15, "Invincibility");
			if (skill.skillNum == 70)
				gameManager.SetSkillOption("Invincibility");
		}
	}

	/// <summary>For its time the monster's attack falls by its rate.</summary>
	public class Exhaust : BuffSkill
	{
		int taken;

		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_16", 16, null);
			effectPrefab = Resources.Load<GameObject>("Ingame/Skill/Exhaust");
		}

		protected override GameObject IconPanel { get { return gameManager.enemyDebuffIconPanel; } }

		protected override void On()
		{
			PlayEffect(gameManager.monsterMoveManager.gameObject);
			taken = Mathf.RoundToInt(Enemy.GetAttackPower() * (float)combatSkill.buffEffectStat);
			Enemy.SetAttackPower(Enemy.GetAttackPower() - taken);
		}

		protected override void Off()
		{
			Enemy.SetAttackPower(Enemy.GetAttackPower() + taken);
			taken = 0;
		}
	}

	/// <summary>For its time the player's attack rises by its rate; it ends when the monster attacks.</summary>
	public class Berserker : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_23", 23, null);
		}

		protected override void On()
		{
			addedDamage = Mathf.RoundToInt(Player.GetAttackPower() * (float)combatSkill.buffEffectStat);
			Player.SetAttackPower(Player.GetAttackPower() + addedDamage);
		}

		protected override void Off()
		{
			Player.SetAttackPower(Player.GetAttackPower() - addedDamage);
			addedDamage = 0;
		}
	}

	/// <summary>For its time the fight's clock stands still.</summary>
	public class TimeStop : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_25", 25, "TimeStop");
		}

		protected override void On() { gameManager.timeStop = true; }
		protected override void Off() { gameManager.timeStop = false; }
	}

	/// <summary>For its time the fight's clock runs slower (skill 69 always).</summary>
	public class TimeBreak : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, skill.skillNum == 69 ? "skill_icon_45" : "skill_icon_21", 21, "TimeBreak");
			if (skill.skillNum == 69)
				gameManager.SetSkillOption("TimeBreak");
		}
	}

	/// <summary>For its time every skill point earned brings one more.</summary>
	public class CountBonus : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_22", 22, "CountBonus");
		}
	}

	/// <summary>For its time pads come faster in a pattern phase.</summary>
	public class FastPad : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_29", 29, "FastPad");
		}
	}

	/// <summary>For its time new pads can be touched longer (see ICombat).</summary>
	public class LongLifePad : BuffSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitBuff(manager, skill, buttonSlot, "skill_icon_28", 28, "LongLifePad");
		}
	}

	/// <summary>The player's critical rate rises by its rate for the fight.</summary>
	public class CriticalBoost : PassiveSkill
	{
		float originRate;

		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, "skill_icon_17", 117, null);
		}

		protected override void Apply()
		{
			originRate = Player.GetCriticalRate();
			Player.SetCriticalRate(originRate + (float)combatSkill.buffEffectStat);
		}

		protected override void Undo() { Player.SetCriticalRate(originRate); }
	}

	/// <summary>The player's most HP rises by its rate for the fight (skill 66 more in raids).</summary>
	public class HPBoost : PassiveSkill
	{
		int added;

		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, skill.skillNum == 66 ? "skill_icon_42" : "skill_icon_18", 118, "HPBoost");
		}

		protected override void Apply()
		{
			originalHp = Player.GetMaxHp();
			float rate = (float)combatSkill.buffEffectStat;
			if (gameManager is RaidCombatManager && combatSkill.skillNum == 66)
				rate += (float)combatSkill.dotDamageMultiply;
			added = Mathf.RoundToInt(originalHp * rate);
			Player.SetMaxHp(originalHp + added);
			Player.SetCurrentHp(gameManager.integrity, Player.GetCurrentHp(gameManager.integrity) + added);
		}

		protected override void Undo()
		{
			Player.SetMaxHp(originalHp);
			Player.SetCurrentHp(gameManager.integrity, Mathf.Min(Player.GetCurrentHp(gameManager.integrity), originalHp));
		}
	}

	/// <summary>The fight's clock runs slower by its rate for the fight.</summary>
	public class TimeBoost : PassiveSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, "skill_icon_20", 120, "TimeBoost");
		}
	}

	/// <summary>The player heals a part of the most HP each second (the fight's HPRegen).</summary>
	public class HPRegen : PassiveSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, "skill_icon_30", 130, "HPRegen");
		}
	}

	/// <summary>From a combo of 10 each pad heals the player (the fight's HealCombination).</summary>
	public class HealCombination : PassiveSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, "skill_icon_31", 131, "HealCombination");
		}
	}

	/// <summary>The player comes back once from death (the fight's Revive).</summary>
	public class Revive : PassiveSkill
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitPassive(manager, skill, buttonSlot, "skill_icon_32", 132, "Revive");
		}
	}

	/// <summary>An elixir of a stage: acts for the whole fight from Init, held as an item option.</summary>
	public abstract class ElixirItem : ISkill
	{
		protected void InitItem(CombatPlayManager manager, CombatSkill skill, int buttonSlot, string icon, string option)
		{
			base.Init(manager, skill, buttonSlot);
			iconSpriteName = icon;
			skillSortOrder = 1000 + skill.skillNum;
			itemCount = 1;
			gameManager.SetItemOption(option);
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			active = true;
		}

		public override bool IsPassiveSkill() { return true; }
		public override void Activate() { }
		public override void DeActivate() { }
		public override void DurationActivate() { }
		public override void PlayPreEffect() { }
		public override void DurationActivateEffect() { }
	}

	/// <summary>The power elixir: the player's attack rises by a fifth.</summary>
	public class AttackPowerItem : ElixirItem
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitItem(manager, skill, buttonSlot, "item_icon_power", "Power");
			originalDamage = Player.GetAttackPower();
			addedDamage = Mathf.RoundToInt(originalDamage * 0.2f);
			Player.SetAttackPower(originalDamage + addedDamage);
		}

		public override void RemovePassive()
		{
			Player.SetAttackPower(Player.GetAttackPower() - addedDamage);
			gameManager.ReleaseItemOption("Power");
		}
	}

	/// <summary>The HP elixir: the player's most HP rises by a fifth.</summary>
	public class HPBoostItem : ElixirItem
	{
		int added;

		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitItem(manager, skill, buttonSlot, "item_icon_hp", "Hp");
			originalHp = Player.GetMaxHp();
			added = Mathf.RoundToInt(originalHp * 0.2f);
			Player.SetMaxHp(originalHp + added);
			Player.SetCurrentHp(gameManager.integrity, Player.GetCurrentHp(gameManager.integrity) + added);
		}

		public override void RemovePassive()
		{
			Player.SetMaxHp(originalHp);
			gameManager.ReleaseItemOption("Hp");
		}
	}

	/// <summary>The shield elixir: a touch that misses is guarded (the fight's "Shield" item option).</summary>
	public class ShieldItem : ElixirItem
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitItem(manager, skill, buttonSlot, "item_icon_shield", "Shield");
		}

		public override void RemovePassive() { gameManager.ReleaseItemOption("Shield"); }
	}

	/// <summary>The time elixir: the fight's clock runs slower by its rate (0.20: at 0.8 of its speed).</summary>
	public class TimeBoostItem : ElixirItem
	{
		public override void Init(CombatPlayManager manager, CombatSkill skill, int buttonSlot)
		{
			InitItem(manager, skill, buttonSlot, "skill_icon_20", "TimeBoost");
			gameManager.SetSkillOption("TimeBoost");
			// The clock takes the TimeBoost rate from the fight's skills as 2 - stat (a skill's
			// 1.2 runs it at 0.8): the elixir stands among them with its rate on that scale, and
			// inactive, so that the skills' reset at each kill leaves it for the whole fight.
			combatSkill = new CombatSkill { skillType = skill.skillType, skillName = skill.skillName, buffEffectStat = 1 + skill.buffEffectStat };
			active = false;
			gameManager.combatSkills.Add(this);
		}

		public override void RemovePassive()
		{
			gameManager.ReleaseSkillOption("TimeBoost");
			gameManager.ReleaseItemOption("TimeBoost");
		}
	}
}
