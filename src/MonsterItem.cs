/*
 * Drives a monster detail or list entry built from NGUI widgets. Assigning Monster, or enabling
 * the object, passes the monster and an optional comparison monster into the nested MonsterUI.
 * MonsterUI fills each wired label, slider, skill panel and gem slot, and skips any widget left
 * unassigned. LabelDiff shows one stat beside a comparison value as a signed difference and a
 * ratio slider. Card taps, long presses, skill presses and the button are forwarded to
 * caller-supplied delegates, and skill panel presses open a skill popup. While the monster is
 * awakened, its name label cycles between two colors each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

[AddComponentMenu("Zeus/Other/MonsterItem")]
public class MonsterItem : MonoBehaviour
{
	/// <summary>
	/// Serialized group of widgets for one compared stat, and any field left unassigned is skipped.
	/// formatString is a numeric format passed to float.ToString, except the special value N%,
	/// which shows the value times 100 with no decimals.
	/// </summary>
	[Serializable]
	public class LabelDiff
	{
		public UILabel labelValue;
		public UILabel labelDiff;
		public UISlider slider;
		public UISprite foreground;
		public UISprite background;
		public string formatString = "N";

		/// <summary>
		/// A negative value means there is nothing to show. A current value below zero hides the
		/// value label, and a previous value below zero hides the difference and the slider. The
		/// slider shows the smaller value divided by the larger: 120 against 100 gives 100/120,
		/// about 0.83, and 80 against 100 gives 0.8. A zero on either side gives 0. The colors are
		/// applied only when a slider is assigned.
		/// </summary>
		public void SetValue(float current, float previous, Color? foregroundColor = null, Color? backgroundColor = null)
		{
			SetLabel(labelValue, current);
			if (labelValue != null)
				labelValue.gameObject.SetActive(current >= 0f);

			SetLabel(labelDiff, current - previous, true);
			if (labelDiff != null)
				labelDiff.gameObject.SetActive(previous >= 0f && (current - previous) != 0);

			if (slider != null)
			{
				if (current > 0f && previous > 0f)
				{
					slider.sliderValue = (current > previous) ? previous / current : current / previous;
				}
				else
				{
					slider.sliderValue = 0f;
				}

				if (foregroundColor != null && foreground != null)
					foreground.color = (Color)foregroundColor;

				if (backgroundColor != null && background != null)
					background.color = (Color)backgroundColor;

				slider.gameObject.SetActive(current >= 0f && previous >= 0f);
			}
		}

		/// <summary>
		/// With includeSymbol the value is treated as a difference. A positive value gets a leading
		/// plus and one color, and zero or negative gets the other color; negative values keep the
		/// minus sign from formatting. With N%, 0.25 becomes 25% and a difference of 0.05 becomes
		/// +5%.
		/// </summary>
		void SetLabel(UILabel label, float val, bool includeSymbol = false)
		{
			if (label != null)
			{
				string format;
				if (formatString == "N%")
				{
					format = string.Format("{0:N0}%", val * 100f);
				}
				else
				{
					format = val.ToString(formatString);
				}
				label.text = (includeSymbol && val > 0 ? "+" : string.Empty) + format;
				if (includeSymbol)
				{
					if (val > 0)
					{
						label.color = new Color32(171, 61, 61, 255);
					}
					else
					{
						label.color = new Color32(67, 95, 199, 255);
					}
				}
			}
		}
	}

	/// <summary>
	/// Inspector-wired widgets for one monster view. Single widgets are null-checked before use,
	/// but the four GameObject arrays are iterated directly, so they must be assigned, even if
	/// empty.
	/// </summary>
	[Serializable]
	public class MonsterUI
	{
		public UILabel Name;
		public UILabel Cost;
		public UILabel Level;
		public UILabel LevelMax;
		public UILabel LevelStr;
		public UILabel Hp;
		public UILabel BonusHp;
		public UILabel AttackPower;
		public UILabel BonusAttackPower;
		public UILabel CriticalAttackRate;
		public UILabel BonusCritRate;
		public UILabel CriticalAttackFactor;
		public UILabel BonusCritFactor;
		public UILabel Diligency;
		public UISprite CombatSkillIcon;
		public UILabel CombatSkill;
		public UILabel CombatSkillPassive;
		public UISprite WorkerSkillIcon;
		public UILabel WorkerSkill;
		public UILabel LevelXp;
		public UILabel LevelTotalXp;
		public UILabel LevelupProgressLabel;
		public UISlider LevelupProgressSlider;
		public MonsterCard Card;
		public UILabel monsterTypeString;
		public GameObject[] noWorkerSkillObjects;
		public GameObject[] workerSkillObjects;
		public GameObject[] enabledObjects;
		public GameObject[] disabledObjects;
		public LabelDiff labelHP;
		public LabelDiff labelAD;
		public LabelDiff labelCritFactor;
		public LabelDiff labelCritRate;
		public UIImageButton diffButton;

		public BookMonsterInfoPanel.SkillPanel[] skillPanels;
		public UILabel noSkillLabel;

		public List<GemObject> gemSlots;

		public UILabel mySkillName;
		public UILabel mySkillDesc;
		public UILabel mySkillPoint;
		public UILabel mySkillCoolTime;
		public UISprite mySkillGrade;



		/// <summary>
		/// Null gives a dash for bonus labels and empty text otherwise. A bonus value is wrapped as
		/// (+value), so 150 becomes (+150).
		/// </summary>
		public static void SetLabelText(UILabel label, string value, bool isBonus = false)
		{
			if (label != null)
			{
				label.text = value == null ? (isBonus ? "-" : string.Empty) : (isBonus ? "(+" + value + ")" : value);
			}
		}

		/// <summary>
		/// A zero bonus is turned into null so it shows as a dash. Non-bonus values always print,
		/// with group separators.
		/// </summary>
		public static void SetLabelText(UILabel label, int value, bool isBonus = false)
		{
			SetLabelText(label, value != 0 || !isBonus ? value.ToString("N0") : null, isBonus);
		}

		public static void SetLabelText(UILabel label, double value, bool isBonus = false)
		{
			// Same rule as the int overload but with two decimals, so 1.5 prints as 1.50.
			SetLabelText(label, value != 0 || !isBonus ? value.ToString("0.00") : null, isBonus);
		}

		/// <summary>
		/// The card and the enabled and disabled object sets follow the real monster. After that, a
		/// null monster is swapped for an empty Monster with a fresh MonsterStat, so the rest of
		/// the method can read its fields without null checks and shows default values. Passing the
		/// same instance as both monster and original means there is nothing to compare.
		/// </summary>
		public void Update(Monster monster, Monster original = null)
		{
			if (Card != null)
				Card.Monster = monster;

			foreach (var obj in enabledObjects)
			{
				obj.SetActive(monster != null);
			}
			foreach (var obj in disabledObjects)
			{
				obj.SetActive(monster == null);
			}

			// The diff button is enabled only when two different monsters are present.
			if (diffButton != null)
				diffButton.isEnabled = original != null && monster != null && original != monster;

			if (monster == null)
			{
				monster = new Monster();
				monster.monsterStat = new MonsterStat();
				SetLabelText(CombatSkill, string.Empty);
				SetLabelText(WorkerSkill, string.Empty);
			}
			else
			{
				SetLabelText(CombatSkill, monster.combatSkill == null ? global::Localization.instance.Get("NO_SKILL") : monster.combatSkill.skillName);
				// The combat skill label stays visible when there is no worker skill either, so a
				// monster with no skills still shows the NO_SKILL text there.
				if (CombatSkill != null)
					CombatSkill.gameObject.SetActive(monster.combatSkill != null || monster.workerSkill == null);

				SetLabelText(WorkerSkill, monster.workerSkill == null ? global::Localization.instance.Get("NO_SKILL") : monster.workerSkill.skillName);
				if (WorkerSkill != null)
					WorkerSkill.gameObject.SetActive(monster.workerSkill != null);
			}

			// For a null monster this reads the empty placeholder, so the no-worker-skill objects
			// are shown.
			bool hasWorkerSkill = monster.workerSkill != null;
			foreach(var obj in noWorkerSkillObjects)
			{
				NGUITools.SetActive(obj, !hasWorkerSkill);
			}
			foreach (var obj in workerSkillObjects)
			{
				NGUITools.SetActive(obj, hasWorkerSkill);
			}

			InitLabels(monster, original);

			if (CombatSkillIcon != null)
			{
				CombatSkillIcon.spriteName = SpriteName.CombatSkillIcon(monster.combatSkill);
				if (CombatSkillPassive != null)
					CombatSkillPassive.gameObject.SetActive(monster.combatSkill != null && monster.combatSkill.SkillType == SkillType.PASSIVE);
			}
			else if(CombatSkillPassive != null)
			{
				CombatSkillPassive.gameObject.SetActive(false);
			}
			if (WorkerSkillIcon != null)
				WorkerSkillIcon.spriteName = SpriteName.WorkerSkillIcon(monster.workerSkill);

			// levelupProgressRate is a percentage, so 45 gives a slider value of 0.45.
			if (LevelupProgressSlider != null)
				LevelupProgressSlider.sliderValue = 0.01f * monster.levelupProgressRate;

			if (monster != null && skillPanels != null && noSkillLabel != null)
			{
				// Skills fill the panels in list order. Null entries are skipped, skills beyond
				// the panel count are dropped, and leftover panels are hidden. A panel is flagged
				// when its skill number equals the monster's selected skill number. The no-skill
				// label depends on the list count, not on how many panels were filled.
				if (monster.monsterType == MonsterType.COMBAT && monster.combatSkills != null)
				{
					int count = 0;
					foreach (CombatSkill skill in monster.combatSkills)
					{
						if (skill == null)
							continue;

						if (count < skillPanels.Length)
						{
							skillPanels[count].Show(skill, monster.combatSkillNum == skill.skillNum);
							++count;
						}
					}
					for (int i = count; i < skillPanels.Length; i++)
					{
						skillPanels[i].HideIcon();
					}
					noSkillLabel.gameObject.SetActive(monster.combatSkills.Count <= 0);
				}
				else if(monster.monsterType == MonsterType.WORKER && monster.workerSkills != null)
				{
					// Worker skills follow the same fill, highlight and hide scheme.
					int count = 0;
					foreach (WorkerSkill skill in monster.workerSkills)
					{
						if (count < skillPanels.Length)
						{
							skillPanels[count].Show(skill, monster.workerSkillNum == skill.skillNum);
							++count;
						}
					}
					for (int i = count; i < skillPanels.Length; i++)
					{
						skillPanels[i].HideIcon();
					}
					noSkillLabel.gameObject.SetActive(monster.workerSkills.Count <= 0);
				}
				else
				{
					// Any other monster type, or a missing skill list, hides every panel and shows
					// the no-skill label.
					for (int i = 0; i < skillPanels.Length; i++)
					{
						skillPanels[i].HideIcon();
					}
					noSkillLabel.gameObject.SetActive(true);
				}
			}

			if(this.gemSlots != null)
			{
				// Slot i shows whatever GetGemByOrder returns for position i: an equipped Gem, a
				// bare slot type, or, for anything else, an empty NONE slot.
				for (int i = 0; i < gemSlots.Count; ++i)
				{
					var info = monster.GetGemByOrder(i);
					if (info is Gem)
						gemSlots[i].SetGem((Gem)info, true);
					else if (info is GemSlotType)
						gemSlots[i].SetSlot((GemSlotType)info, false);
					else
						gemSlots[i].SetSlot(GemSlotType.NONE, true);
				}
			}
		}

		/// <summary>
		/// Bonus labels compare the current stat with GetOriginMonsterStat, while the LabelDiff
		/// rows compare against the original monster's stat. Crit rate is stored as a fraction and
		/// displayed as a whole percentage.
		/// </summary>
		private void InitLabels(Monster monster, Monster original = null)
		{
			SetLabelText(Name, monster.monsterName);
			if(Name != null)
			{
				// Both branches set the effect style to None; only an awakened monster also gets
				// the effect color and distance.
				if(monster.awaken)
				{
					Name.effectStyle = UILabel.Effect.None;
					Name.effectColor = Color.black;
					Name.effectDistance = new Vector2(2f, 2f);
				}
				else
				{
					Name.effectStyle = UILabel.Effect.None;
				}
			}
			
			SetLabelText(Cost, monster.deckCost);
			SetLabelText(Level, monster.level);
			SetLabelText(LevelMax, string.Format("/{0}", monster.maxLevelByGrade));
			SetLabelText(LevelStr, string.Format("Lv {0}", monster.level));
			SetLabelText(Hp, (int)(monster.monsterStat.hp));
			SetLabelText(BonusHp, monster.monsterStat.hp - monster.GetOriginMonsterStat().hp, true);
			SetLabelText(AttackPower, (int)monster.monsterStat.attackPower);
			SetLabelText(BonusAttackPower, monster.monsterStat.attackPower - monster.GetOriginMonsterStat().attackPower, true);
			SetLabelText(CriticalAttackRate, string.Format("{0:N0}%", monster.monsterStat.criticalAttackRate * 100d));
			// The crit rate bonus is the difference in percentage points, so 0.15 against an
			// origin of 0.10 shows (+5%). Equal rates give null and therefore a dash.
			SetLabelText(BonusCritRate, monster.monsterStat.criticalAttackRate == monster.GetOriginMonsterStat().criticalAttackRate ? null : string.Format("{0:N0}%", monster.monsterStat.criticalAttackRate * 100d - monster.GetOriginMonsterStat().criticalAttackRate * 100d), true);
			SetLabelText(CriticalAttackFactor, monster.monsterStat.criticalAttackFactor);
			SetLabelText(BonusCritFactor, monster.monsterStat.criticalAttackFactor - monster.GetOriginMonsterStat().criticalAttackFactor, true);
			SetLabelText(Diligency, (int)(monster.monsterStat.diligency));
			SetLabelText(LevelXp, monster.levelXp);
			// The total adds earned and remaining XP, so 300 earned plus 200 remaining shows 500.
			SetLabelText(LevelTotalXp, monster.levelXp + monster.levelupRemainXp);
			SetLabelText(LevelupProgressLabel, string.Format("{0}%", monster.levelupProgressRate));
			SetLabelText(monsterTypeString, global::Localization.Localize(monster.monsterType.ToString()));

			// diff holds the previous value for each LabelDiff row. With no original, the values
			// are zero, so the slider reads 0 and a non-zero stat shows its full value in the
			// difference label. The same monster gives -1, which hides the difference and the
			// slider. A different monster uses its actual stats, so HP 1200 against 1000 shows
			// +200.
			MonsterStat diff = new MonsterStat();
			if (original == null)
			{
				diff.hp = 0;
				diff.attackPower = 0;
				diff.criticalAttackFactor = 0;
				diff.criticalAttackRate = 0;
			}
			else if (original == monster)
			{
				diff.hp = -1;
				diff.attackPower = -1;
				diff.criticalAttackFactor = -1;
				diff.criticalAttackRate = -1;
			}
			else
			{
				diff = original.monsterStat;
			}

			if (labelHP != null)
				labelHP.SetValue(monster.monsterStat.hp, diff.hp);
			if (labelAD != null)
				labelAD.SetValue(monster.monsterStat.attackPower, diff.attackPower);
			if (labelCritFactor != null)
				labelCritFactor.SetValue((float)monster.monsterStat.criticalAttackFactor, (float)diff.criticalAttackFactor);
			if (labelCritRate != null)
				labelCritRate.SetValue((float)monster.monsterStat.criticalAttackRate, (float)diff.criticalAttackRate);		

			// Only a combat skill fills the my-skill widgets, using grade-specific text and the
			// grade sprite for B, A and S. A gem of kind 10 on the skill shows the combo count
			// plus the gem bonus inside an inline color tag, and kind 9 does the same for
			// cooldown. Other grades, or no combat skill, show dashes and hide the grade sprite.
			if(monster.combatSkill != null)
			{
				if (mySkillName != null)
					mySkillName.text = monster.combatSkill != null ? monster.combatSkill.skillName : "-";
				if (mySkillGrade != null)
					mySkillGrade.gameObject.SetActive(true);
				if(monster.monsterGrade == MonsterGrade.B)
				{
					if (mySkillGrade != null)
						mySkillGrade.spriteName = "icon_card_l_grade_b";
					if (mySkillPoint != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 10)
							mySkillPoint.text = monster.combatSkill.requireComboCount.ToString("N0") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N0") + ")";
						else
							mySkillPoint.text = monster.combatSkill.requireComboCountDescriptionByB.ToString();
					if (mySkillCoolTime != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 9)
							mySkillCoolTime.text = monster.combatSkill.coolTime.ToString("N1") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N1") + ")";
						else
							mySkillCoolTime.text = monster.combatSkill.coolTimeDescriptionByB.ToString();
					if (mySkillDesc != null)
						mySkillDesc.text = monster.combatSkill.skillDescriptionByB;
				}
				else if(monster.monsterGrade == MonsterGrade.A)
				{
					if (mySkillGrade != null)
						mySkillGrade.spriteName = "icon_card_l_grade_a";
					if (mySkillPoint != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 10)
							mySkillPoint.text = monster.combatSkill.requireComboCount.ToString("N0") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N0") + ")";
						else
							mySkillPoint.text = monster.combatSkill.requireComboCountDescriptionByA.ToString();
					if (mySkillCoolTime != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 9)
							mySkillCoolTime.text = monster.combatSkill.coolTime.ToString("N1") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N1") + ")";
						else
							mySkillCoolTime.text = monster.combatSkill.coolTimeDescriptionByA.ToString();
					if (mySkillDesc != null)
						mySkillDesc.text = monster.combatSkill.skillDescriptionByA;
				}
				else if(monster.monsterGrade == MonsterGrade.S)
				{
					if (mySkillGrade != null)
						mySkillGrade.spriteName = "icon_card_l_grade_s";
					if (mySkillPoint != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 10)
							mySkillPoint.text = monster.combatSkill.requireComboCount.ToString("N0") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N0") + ")";
						else
							mySkillPoint.text = monster.combatSkill.requireComboCountDescriptionByS.ToString();
					if (mySkillCoolTime != null)
						if(monster.combatSkill.gem != null && monster.combatSkill.gem.gemKind == 9)
							mySkillCoolTime.text = monster.combatSkill.coolTime.ToString("N1") + "[a4e12c](" + monster.combatSkill.gemBonus.ToString("N1") + ")";
						else
							mySkillCoolTime.text = monster.combatSkill.coolTimeDescriptionByS.ToString();
					if (mySkillDesc != null)
						mySkillDesc.text = monster.combatSkill.skillDescriptionByS;
				}
				else
				{
					if (mySkillGrade != null)
						mySkillGrade.gameObject.SetActive(false);
					if (mySkillPoint != null)
						mySkillPoint.text = "-";
					if (mySkillCoolTime != null)
						mySkillCoolTime.text = "-";
					if (mySkillDesc != null)
						mySkillDesc.text = "-";
				}
			}
			else
			{
				if (mySkillGrade != null)
					mySkillGrade.gameObject.SetActive(false);
				if (mySkillPoint != null)
					mySkillPoint.text = "-";
				if (mySkillCoolTime != null)
					mySkillCoolTime.text = "-";
				if (mySkillDesc != null)
					mySkillDesc.text = "-";
			}
		}

		/// <summary>
		/// The combat skill is used when a panel holds both. ignoreGrade is written onto the skill
		/// object before the popup opens, and is set when the panel's skill is not enabled.
		/// </summary>
		public void ShowSkillPopup(BookMonsterInfoPanel.SkillPanel skill)
		{
			if (skill.CombatSkill != null)
			{
				skill.CombatSkill.ignoreGrade = !skill.isSkillEnabled;
				SceneManager.Instance.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.CombatSkill);
			}
			else if (skill.WorkerSkill != null)
			{
				skill.WorkerSkill.ignoreGrade = !skill.isSkillEnabled;
				SceneManager.Instance.Popup<SkillInfoPopup>("SkillInfoPopup").Show(skill.WorkerSkill);
			}
		}
	}

	/// <summary>
	/// Seconds for one sweep between the two name colors; going there and back takes twice as long.
	/// </summary>
	const float gradientDuration = 1.0f;

	Color gradientColor1 = new Color(230f / 255f, 0f, 0f, 1f);
	Color gradientColor2 = new Color(72f / 255f, 218f / 255f, 1f, 1f);

	public MonsterUI UI;
	public Action<MonsterItem, bool> PressSkillAction;
	public Action<MonsterItem> ClickAction;
	public Action<MonsterItem> LongPressAction;
	public Action<MonsterItem, Monster> ButtonClickAction;

	public int slotNumber = 0;

	/// <summary>
	/// Unlike Monster, setting this does not redraw, so assign it before Monster for the comparison
	/// rows to use it.
	/// </summary>
	public Monster OriginalMonster
	{
		get
		{
			return this.originalMonster;
		}
		set
		{
			this.originalMonster = value;
		}
	}

	private Monster monster;
	private Monster originalMonster;
	/// <summary>
	/// Every assignment redraws through UpdateUI. A non-null monster first has _gemEquipedStat
	/// reset to null.
	/// </summary>
	public Monster Monster
	{
		get
		{
			return this.monster;
		}
		set
		{
			this.monster = value;
			if (this.monster != null)
			{
				this.monster._gemEquipedStat = null;
			}
			this.UpdateUI();
		}
	}

	void Start()
	{
		AttachCardAction();
	}

	/// <summary>
	/// Replaces the card's click and long-press handlers with ones that forward this item. The
	/// item's actions are looked up at call time, so they can be assigned after Start.
	/// </summary>
	public void AttachCardAction()
	{
		if (this.UI.Card != null)
		{
			this.UI.Card.ClickAction = delegate(MonsterCard c)
			{
				if (this.ClickAction != null)
				{
					this.ClickAction(this);
				}
			};
			this.UI.Card.LongPressAction = delegate(MonsterCard c)
			{
				if (this.LongPressAction != null)
				{
					this.LongPressAction(this);
				}
			};
		}
	}

	/// <summary>
	/// Redraws each time the object is enabled, which also picks up an OriginalMonster assigned
	/// without a redraw.
	/// </summary>
	void OnEnable()
	{
		this.UpdateUI();
	}

	void UpdateUI()
	{
		if (this.UI != null)
		{
			this.UI.Update(this.monster, this.originalMonster);
		}
	}

	/// <summary>
	/// Passes the comparison monster, not the one shown.
	/// </summary>
	void OnClickButton()
	{
		if (this.ButtonClickAction != null)
			this.ButtonClickAction(this, this.originalMonster);
	}

	/// <summary>
	/// Press and release send true and false to PressSkillAction, but only for a monster with a
	/// combat or worker skill.
	/// </summary>
	void OnPressSkill()
	{
		if (this.monster != null)
		{
			if (this.monster.combatSkill != null || this.monster.workerSkill != null)
			{
				if (this.PressSkillAction != null)
				{
					this.PressSkillAction(this, true);
				}
			}
		}
	}

	void OnReleaseSkill()
	{
		if (this.monster != null)
		{
			if (monster.combatSkill != null || monster.workerSkill != null)
			{
				if (this.PressSkillAction != null)
				{
					this.PressSkillAction(this, false);
				}
			}
		}
	}

    /// <summary>
    /// Each of the three handlers opens the popup for a fixed panel index, so skillPanels needs at
    /// least three entries for all of them to work.
    /// </summary>
    void OnPressSkill1()
	{
        this.UI.ShowSkillPopup(this.UI.skillPanels[0]);
	}
	
    void OnPressSkill2()
	{
		this.UI.ShowSkillPopup(this.UI.skillPanels[1]);
	}
	
    void OnPressSkill3()
	{
		this.UI.ShowSkillPopup(this.UI.skillPanels[2]);
	}

	private void Update()
	{
		// Only an awakened monster's name is animated.
		if (monster != null && this.monster.awaken)
		{
			AnimateMonsterLabel();
		}
	}

	private void AnimateMonsterLabel()
	{
		if (this.UI.Name != null)
		{
			// PingPong makes lerp rise from 0 to 1 and back again. At Time.time 1.25 it gives
			// 0.75, a color three quarters of the way to the second one.
			float lerp = Mathf.PingPong(Time.time, gradientDuration) / gradientDuration;
			this.UI.Name.color = Color.Lerp(gradientColor1, gradientColor2, lerp);
			this.UI.Name.MarkAsChangedLite();
		}
	}
}
