using System.Collections.Generic;

namespace Zenrilin.Model
{	
	/// <summary>
	/// 전투에서 적으로 표시되는 몬스터
	/// </summary>
	public class Enemy
	{
		/** 몬스터 번호 */
		public int monsterNum;
		/** 몬스터 등급 (컨시, 리니언, 에픽) */
		public MonsterRarity monsterRarity;
		/** 몬스터의 레벨 */
		public int level;
		/** 덱 코스트 */
		public int deckCost;
		/** 몬스터 타입(알) */
		public MonsterGrade monsterGrade;
		/** 유니크 몬스터 여부 */
		public bool unique;
		/** HP+AP 보정 배율 */
		public double statMultiplier;
		/** 몬스터 속성 */
		public MonsterType monsterType;
		/** 크리티컬 확률 */
		public double criticalAttackRate;
		/** 크리티컬 증폭 배율 */
		public double criticalAttackFactor;
		/** 전투 타이밍 */
		public int combatSec;
		/** HP */
		public int hp;
		/** 공격력 */
		public int attackPower;
		/** 몬스터의 이름 */
		public string monsterName;
		/** 전투 인게임 상단 몬스터 이미지 우측 상단에 올려지는 텍스트 */
		public string monsterStory;
		/** 데일리 미션에서 전투시 증가할 경험치 */
		public int xp;
		/** 데일리 미션에서 전투시 얻는 에센스 수량 */
		public int gainEssence;
		/** 이벤트 스테이지에 출연중인지 여부 */
		public bool eventStage;
		/** 페이즈 데이터 */
		public List<MonsterPhaseData> monsterPhaseDatas;
		/// <summary> 조우의 결의에서 사용하는 페이즈 데이터 </summary>
		public List<MonsterPhaseData> raidMonsterPhaseData;
		
		public Enemy() {}

		/// <summary>
		/// Builds the lighter SimpleMonster view through SimpleMonster.Create.
		/// </summary>
		public SimpleMonster ToSimpleMonster() {
			return SimpleMonster.Create(this);
		}
	}
}
