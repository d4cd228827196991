using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Zenrilin.Model
{
	/// <summary>
	/// 전투 스킬 (우상단)
	/// </summary>
	public class CombatSkill
	{
		///<summary>
		/// 스킬 번호
		///</summary>
		public int skillNum;
		///<summary>
		/// 스킬 등급
		///</summary>
		public string skillGrade;
		///<summary>
		/// 스킬 타입(버프, 즉발, 지속)
		///</summary>
		public string skillType;
		///<summary>
		/// 스킬 사용 위치(몬스터, 자신, 몬스터 or 자신)
		///</summary>
		public string skillUsablePhase;
		///<summary>
		/// 스킬 쿨타임
		///</summary>
		public double coolTime {
			get {
				return _coolTime;
			}
			// The original starts at -9999, so only the first assignment is kept as the original
			// and later assignments change only the working value. The first assignment is
			// normally the deserialized value.
			set {
				_coolTime = value;
				if(__coolTime < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__coolTime = value;
				}
			}
		}
		///<summary>
		/// 전투 스킬 발동으로 인해 입히는 피해량 비율
		///</summary>
		public double instantDamagePercent {
			get {
				return _instantDamagePercent;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_instantDamagePercent = value;
				if(__instantDamagePercent < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__instantDamagePercent = value;
				}
			}
		}
		///<summary>
		/// 지속 피해 전투 스킬 의 전투 턴 당 피해량 비율
		///</summary>
		public double dotDamagePercent {
			get {
				return _dotDamagePercent;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_dotDamagePercent = value;
				if(__dotDamagePercent < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__dotDamagePercent = value;
				}
			}
		}
		///<summary>
		/// 지속 피해 전투 스킬 지속(턴)
		///</summary>
		public double dotDamageDuration {
			get {
				return _dotDamageDuration;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_dotDamageDuration = value;
				if(__dotDamageDuration < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__dotDamageDuration = value;
				}
			}
		}
		///<summary>
		/// 참조되지 않음
		///</summary>
		public double dotDamageMultiply {
			get {
				return _dotDamageMultiply;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_dotDamageMultiply = value;
				if(__dotDamageMultiply < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__dotDamageMultiply = value;
				}
			}
		}
		///<summary>
		/// 스킬 발동으로 인한 버프 및 힐 효과
		///</summary>
		public double buffEffectStat {
			get {
				return _buffEffectStat;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_buffEffectStat = value;
				if(__buffEffectStat < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__buffEffectStat = value;
				}
			}
		}
		///<summary>
		/// 버프 및 힐 효과의 지속 시간(턴)
		///</summary>
		public double buffEffectDuration {
			get {
				return _buffEffectDuration;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_buffEffectDuration = value;
				if(__buffEffectDuration < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__buffEffectDuration = value;
				}
			}
		}
		///<summary>
		/// 발동에 필요한 최소 콤보 수
		///</summary>
		public int requireComboCount {
			get {
				return _requireComboCount;
			}
			set {
				// Same rule as coolTime: the first assignment becomes the original that ResetStat
				// restores.
				_requireComboCount = value;
				if(__requireComboCount < -9000) {
					/* reset 을 위해 origin을 저장한다. origin 에 -9999 보다 높은 값은 저장할 수 없다.*/
					__requireComboCount = value;
				}
			}
		}
		///<summary>
		/// 스킬명
		///</summary>
		public string skillName;
		///<summary>
		/// 스킬 S등급 효과 설명
		///</summary>
		public string skillDescriptionByS {
			get {
				// The text is rebuilt on every read. Gem bonus text appears only when this
				// description's grade is the skill's own grade.
				return ChangeDescByGemValue(_skillDescriptionByS, SkillGrade == Zenrilin.Model.SkillGrade.S);
			}
			set {
				_skillDescriptionByS = value;
			}
		}

		private string _skillDescriptionByS;
		///<summary>
		/// 스킬 A등급 효과 설명
		///</summary>
		public string skillDescriptionByA {
			get {
				return ChangeDescByGemValue(_skillDescriptionByA, SkillGrade == Zenrilin.Model.SkillGrade.A);
			}
			set {
				_skillDescriptionByA = value;
			}
		}
		private string _skillDescriptionByA;
		///<summary>
		/// 스킬 B등급 효과 설명
		///</summary>
		public string skillDescriptionByB {
			get {
				return ChangeDescByGemValue(_skillDescriptionByB, SkillGrade == Zenrilin.Model.SkillGrade.B);
			}
			set {
				_skillDescriptionByB = value;
			}
		}
		private string _skillDescriptionByB;
		///<summary>
		/// 복수등급 스킬 공통 설명
		///</summary>
		public string skillCommonDescription;
		///<summary>
		/// 스킬 S등급 충전 시간
		///</summary>
		public double coolTimeDescriptionByS {
			get {
				// For the skill's own grade this returns the working coolTime, so any gem change
				// shows here. Other grades return the stored value.
				if(SkillGrade == Zenrilin.Model.SkillGrade.S) {
					return coolTime;
				} else {
					return _coolTimeDescriptionByS;
				}
			}	
			set {
				_coolTimeDescriptionByS = value;
			}
		}
		public double _coolTimeDescriptionByS;
		///<summary>
		/// 스킬 A등급 충전 시간
		///</summary>
		public double coolTimeDescriptionByA {
			get {
				if(SkillGrade == Zenrilin.Model.SkillGrade.A) {
					return coolTime;
				} else {
					return _coolTimeDescriptionByA;
				}
			}	
			set {
				_coolTimeDescriptionByA = value;
			}
		}
		public double _coolTimeDescriptionByA;
		///<summary>
		/// 스킬 B등급 충전 시간
		///</summary>
		public double coolTimeDescriptionByB {
			get {
				if(SkillGrade == Zenrilin.Model.SkillGrade.B) {
					return coolTime;
				} else {
					return _coolTimeDescriptionByB;
				}
			}
			set {
				_coolTimeDescriptionByB = value;
			}
		}
		public double _coolTimeDescriptionByB;
		///<summary>
		/// S 발동에 필요한 최소 콤보 수
		///</summary>
		public int requireComboCountDescriptionByS;
		///<summary>
		/// A 발동에 필요한 최소 콤보 수
		///</summary>
		public int requireComboCountDescriptionByA;
		///<summary>
		/// B 발동에 필요한 최소 콤보 수
		///</summary>
		public int requireComboCountDescriptionByB;		
		///<summary>
		/// 인게임에서 한번이라도 들어온 스킬에게 true 설정 (해당 등급 몬스터 도감 오픈)
		///</summary>
		public bool ignoreGrade;
		///<summary>
		/// 스킬 쿨타임 감소 보너스(젬 적용시) 
		///</summary>
		public double gemBonus;
		///<summary>
		/// 장착된 보석
		///</summary>
		public Gem gem {
			// Stats are always reset to their originals before a gem is applied, so setting a gem
			// twice applies it once and never stacks.
			set {
				if(value == null) {
					ResetStat();
					_gem = null;
				} else {
					ResetStat();
					_gem = value;
					ChangeValueByGem(value);
				}
			}
			get {
				return _gem;
			}
		}
		///<summary>
		/// 보석 슬롯 타입
		///</summary>
		public GemSlotType gemSlotType;
		private Gem _gem;
		
		/* 대미지 뻥튀기 때문에 원본만 따로 저장한다. */
		private double __coolTime = -9999;
		private double __instantDamagePercent = -9999;
		private double __dotDamagePercent = -9999;
		private double __dotDamageDuration = -9999;
		private double __dotDamageMultiply = -9999;
		private double __buffEffectStat = -9999;
		private double __buffEffectDuration = -9999;
		private int __requireComboCount = -9999;
		
		public CombatSkill() {
		} 
		
		/// <summary>
		/// 스킬 등급
		/// </summary>
		public SkillGrade SkillGrade {
			get {
				// Enum.Parse is case-sensitive and throws when skillGrade is null or not an enum
				// member name.
				return (SkillGrade)System.Enum.Parse(typeof(SkillGrade), skillGrade);
			}
		}
		/// <summary>
		/// 스킬 타입
		/// </summary>
		public SkillType SkillType {
			get {
				// Enum.Parse throws when skillType is null or not an enum member name.
				return (SkillType)System.Enum.Parse(typeof(SkillType), skillType);
			}
		}
		/// <summary>
		/// 스킬 사용 위치
		/// </summary>
		public SkillUsablePhase SkillUsablePhase {
			get {
				// Enum.Parse throws when skillUsablePhase is null or not an enum member name.
				return (SkillUsablePhase)System.Enum.Parse(typeof(SkillUsablePhase), skillUsablePhase);
			}
		}
		/// <summary>
		/// 보석에 따른 대미지 및 쿨타임 감소
		/// </summary>
		void ChangeValueByGem(Gem g) {
			// 값의 업데이트 되며 원본 값이 요구 될때를 대비해 원본 Gem을 저장해 둔다.
			if(gem == null) {
				// The switch below reads the gem property, so the argument is stored first when
				// the field is empty.
				this._gem = g;
			}
			
			/* 보석의 값에 따라 스킬을 변경한다. */
			switch(gem.gemKind) {
			case GemKind.GEM_DAMAGE_PERCENT:
				if(!IsHealSkill(this.skillNum)) {
					// The factor is 1 + gemValue/100. For example, 150 with a gemValue of 20
					// becomes 180. Originals were already captured, so only the working value
					// changes.
					instantDamagePercent = Math.Round(instantDamagePercent * (1 + gem.gemValue / 100),3,MidpointRounding.AwayFromZero);     /* 즉시 공격 대미지 */
					// Skills 11, 42 and 43 keep their damage-over-time value unchanged.
					if((skillNum != 11) && (skillNum != 42) && (skillNum != 43)) {
						dotDamagePercent = Math.Round(dotDamagePercent * (1 + gem.gemValue / 100),3,MidpointRounding.AwayFromZero);            /* 지속 공격 대미지 */
					}
					buffEffectStat = Math.Round(buffEffectStat * (1 + gem.gemValue / 100),3,MidpointRounding.AwayFromZero);               /* 버프 */
				} else {
					// Heal skills round to 4 decimals, while damage skills round to 3.
					instantDamagePercent = Math.Round(instantDamagePercent * (1 + gem.gemValue / 100),4,MidpointRounding.AwayFromZero);     /* 즉시 힐 */
					dotDamagePercent = Math.Round(dotDamagePercent * (1 + gem.gemValue / 100),4,MidpointRounding.AwayFromZero);             /* 지속 힐 */
					if((skillNum != 33) && (skillNum != 54) && (skillNum != 55)) {
						buffEffectStat = Math.Round(buffEffectStat * (1 + gem.gemValue / 100),4,MidpointRounding.AwayFromZero);              /* 방어 */
					} else {
						// Skills 33, 54 and 55 are rounded up to a whole number.
						buffEffectStat = Math.Ceiling(buffEffectStat * (1 + gem.gemValue / 100));											  			 /* 신의 기운 */
					}					
				}
				break;
			case GemKind.GEM_BUFF_DURATION:
				// Only durations that already exist (greater than 0) are extended.
				if(dotDamageDuration > 0) {
					// For example, a duration of 3 with a gemValue of 1 becomes 4.0.
					dotDamageDuration = Math.Round(dotDamageDuration + gem.gemValue,1,MidpointRounding.AwayFromZero);                        /* 지속 공격 지속 시간 */
					if(dotDamageDuration > coolTime) {
						coolTime = dotDamageDuration;                                                                   /* 스킬 쿨타임보다 좋다면 스킬 쿨타임을 바꿔준다. */
					}
				}
				if(buffEffectDuration > 0) {
					buffEffectDuration = Math.Round(buffEffectDuration + gem.gemValue,1,MidpointRounding.AwayFromZero);                      /* 버프 효과 지속 시간 */
					if(buffEffectDuration > coolTime) {
						coolTime = buffEffectDuration;
					}
				}
				break;
			case GemKind.GEM_COOL_TIME:
				double _origin_cool = coolTime;
				// For example, a cool time of 10 with a gemValue of 20 becomes 8.0, and gemBonus
				// becomes -2. A negative bonus means a reduction.
				coolTime = Math.Round(coolTime * (1 - gem.gemValue / 100),1,MidpointRounding.AwayFromZero);
				gemBonus = coolTime - _origin_cool;
				break;
			case GemKind.GEM_REQUIRE_COMBO_COUNT:
				int _comboCount = this.requireComboCount;
				// For example, a combo count of 5 with a gemValue of 30 gives 3.5, which rounds
				// away from zero to 4. The result never goes below 1, and gemBonus becomes -1.
				double requireCombo = Math.Round(requireComboCount * (1 - gem.gemValue / 100),0,MidpointRounding.AwayFromZero); /* Converting으로 올림 */
				requireComboCount = (requireCombo) < 1 ? 1 : (int)requireCombo;
				gemBonus = requireComboCount - _comboCount;
				break;
			default:
				break;
			}	
		}
		
		/// <summary>
		/// This fixed list of skill numbers takes the heal branch in both the stat and the
		/// description calculations.
		/// </summary>
		private static bool IsHealSkill(int num) {
			switch(num) {
			case 52:
			case 53:
			case 54:
			case 55:
			case 56:
			case 57:
			case 58:
			case 59:
			case 64:
			case 65:
			case 30:
			case 31:
			case 32:
			case 33:
			case 34:
			case 35:
				return true;
			}
			
			return false;
		}

		private string ChangeDescByGemValue(string originString, bool activeGrade) {
			string replaceString = originString;
			// The pattern matches tokens such as "[150][p1]". Group 1 is the base number and group
			// 2 is the slot index that is compared with the gem slot.
			string ptn = @"\[(\d*\.?\d*)\]\[[pP]([0-9]+)\]";
			MatchCollection findMat = Regex.Matches(originString, ptn);

			foreach(Match mat in findMat) {
				if(mat.Success) {
					descChangeInfo = new DescChangeInfo();
					descChangeInfo.SetValue(mat.Groups[1].Value, mat.Groups[2].Value, skillNum, activeGrade, coolTime);
					// The flag makes the evaluator replace only the first token still left. Each
					// loop pass therefore converts exactly one token, in order.
					stringReplaced = false;
					// The replacement output never contains "][p", so a token that has been
					// converted is not matched again.
					replaceString = Regex.Replace(replaceString, ptn, new MatchEvaluator(ReplaceDesc));
					
				}
			}

			return replaceString;
		}
		
		/// <summary>
		/// This field and descChangeInfo carry state between the loop and ReplaceDesc, so one
		/// description must be processed at a time.
		/// </summary>
		private bool stringReplaced = false;					/* 결과 문자열 반환 중복 처리 방지 */
		private DescChangeInfo descChangeInfo = null;
		
		private string ReplaceDesc(Match m) {
			if(!stringReplaced) {
				stringReplaced = true;
				return descChangeInfo.MatchValueByGem(gem);
			}
			else {
				return m.Value;
			}
		}

		/// <summary>
		/// 보석이 해제 됐을때 스킬 스탯을 원본으로 리셋시킨다.
		/// </summary> 
		void ResetStat() {
			// The backing fields are written directly, so the originals stay untouched.
			_instantDamagePercent = __instantDamagePercent;
			_dotDamageDuration = __dotDamageDuration;
			_dotDamageMultiply = __dotDamageMultiply;
			_dotDamagePercent = __dotDamagePercent;
			_buffEffectStat= __buffEffectStat;
			_buffEffectDuration = __buffEffectDuration;
			_coolTime = __coolTime;
			_requireComboCount = __requireComboCount;
		}
		/// <summary>
		/// 전투중에 스킬 쿨타임을 계산하는 변수
		/// </summary> 
		public double _coolTime;
		public double _instantDamagePercent;
		public double instantDamageMultiply;
		public double _dotDamagePercent;
		public double _dotDamageDuration; 
		public double _dotDamageMultiply;
		public double _buffEffectStat;
		public double _buffEffectDuration;
		public int _requireComboCount;
		
		private class DescChangeInfo
		{
			public string originDescString;
			public string changeDescType;
			public int skillNum;
			public bool bonusVisible;
			public double cool;

			public DescChangeInfo() {}

			public void SetValue(string origin, string type, int num, bool bonus, double coolTime) {
				originDescString = origin;
				changeDescType = type;
				skillNum = num;
				bonusVisible = bonus;
				cool = coolTime;
			}

			public string MatchValueByGem(Gem g) {
				if(g != null) {
					// A token changes only when its p index equals the gem slot type value minus
					// 2. With no gem, or a different slot, the token shows its plain number.
					if(changeDescType == ((int)g.slotType - 2).ToString()) {
						string changeDescValueStr;

						if(bonusVisible) {
							switch(g.gemKind) {
							case GemKind.GEM_DAMAGE_PERCENT:
								if(!IsHealSkill(skillNum)) {
									// For example, a base of 150 with a gemValue of 20 gives
									// "180[a4e12c](+30)[-]". The bracketed hex value and [-] wrap
									// the bonus in a color tag.
									changeDescValueStr = (Convert.ToDouble(originDescString) * (1 + g.gemValue / 100)).ToString("N0") + ((bonusVisible) ? "[a4e12c](" + ((Convert.ToDouble(originDescString) * (1 + g.gemValue / 100) - Convert.ToDouble(originDescString)) < 0 ? string.Empty : "+") + (Convert.ToDouble(originDescString) * (1 + g.gemValue / 100) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
								} else if((skillNum == 33) || (skillNum == 54) || (skillNum == 55)) {
									// This uses the same rounding up as the stat calculation for
									// skills 33, 54 and 55.
									changeDescValueStr = Math.Ceiling((Convert.ToDouble(originDescString) * (1 + g.gemValue / 100))).ToString("N0") + ((bonusVisible) ? "[a4e12c](+" + (Math.Ceiling(Convert.ToDouble(originDescString) * (1 + g.gemValue / 100)) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
								}else {
									changeDescValueStr = (Convert.ToDouble(originDescString) * (1 + g.gemValue / 100)).ToString("N1") + ((bonusVisible) ? "[a4e12c](+" + (Convert.ToDouble(originDescString) * (1 + g.gemValue / 100) - Convert.ToDouble(originDescString)).ToString("N1") + ")[-]" : string.Empty);
								}
								break;
							case GemKind.GEM_BUFF_DURATION:
								// For example, a base of 3 with a gemValue of 1 gives
								// "4.0[a4e12c](+1.0)[-]".
								changeDescValueStr = (Convert.ToDouble(originDescString) + g.gemValue).ToString("N1") + ((bonusVisible) ? "[a4e12c](+" + g.gemValue.ToString("N1") + ")[-]" : string.Empty);
								break;
							case GemKind.GEM_COOL_TIME:
								// For example, a base of 10 with a gemValue of 20 gives
								// "8.0[a4e12c](-2.0)[-]". The minus sign comes from the negative
								// difference.
								changeDescValueStr = (Convert.ToDouble(originDescString) * (1 - g.gemValue / 100)).ToString("N1") + ((bonusVisible) ? "[a4e12c](" + (Convert.ToDouble(originDescString) * (1 - g.gemValue / 100) - Convert.ToDouble(originDescString)).ToString("N1") + ")[-]" : string.Empty);
								break;
							case GemKind.GEM_REQUIRE_COMBO_COUNT:
								// A result below 1 is shown as 1, which matches the minimum
								// applied to requireComboCount.
								changeDescValueStr = (Convert.ToDouble(originDescString) * (1 - g.gemValue / 100) < 1) ? "1" + "[a4e12c](" + (1 - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : (Convert.ToDouble(originDescString) * (1 - g.gemValue / 100)).ToString("N0") + ((bonusVisible) ? "[a4e12c](" + (Convert.ToDouble(originDescString) * (1 - g.gemValue / 100) - Convert.ToDouble(originDescString)).ToString("N0") + ")[-]" : string.Empty);
								break;
							default:
								changeDescValueStr =  originDescString;
								break;
							}
						} else {
							changeDescValueStr = originDescString;
						}

						return changeDescValueStr;
					}
				}

				return originDescString;
			}
		}
	}
}
