using System.Collections.Generic;

namespace Zenrilin.Model
{
	/// <summary>
	/// 스테이지 모델(유저 플레이용)
	/// </summary>
	public class Stage
	{
		/// <summary>
		/// 스테이지 번호
		/// </summary>
		public  int stageNum;
		
		/// <summary>
		/// 테마 번호
		/// </summary>
		public int themeNum;
		
		/// <summary>
		/// 입장료
		/// </summary>
		public int playFee;
		
		/// <summary>
		/// 입장에 필요한 네프
		/// </summary>
		public int playFeeNep;
		
		/// <summary>
		/// 스테이지 해금 방법
		/// </summary>
		public  StageQualifyType stageQualifyType;
		
		/// <summary>
		/// 스테이지 해금에 필요한 승수			
		/// </summary>
		public  int qualifyWinCount;
		
		/// <summary>
		/// 해당 스테이지에 입장 가능 여부 
		/// </summary>
		public bool cleared;
				
		/// <summary>
		/// 해당 스테이지에 필요한, 이전 스테이지의 클리어 여부
		/// </summary>
		public  bool completePrecedeStage;
				
		/// <summary>
		/// 유니크 몬스터 (html에서는 레어몬스터라고도 지칭)
		/// </summary>
		public MonsterCollectionData uniqueMonster;		
		
		/// <summary>
		/// 해금을 위해 필요한 몬스터
		/// </summary>
		public MonsterCollectionData qualifyMonster;
				
		/// <summary>
		/// 총 클리어 횟수, 총 패배 횟수
		/// </summary>
		public int clearedCount;
		
		/// <summary>
		/// 도감 완성 몬스터 수
		/// </summary>
		public int collectedMonsterCount;
		
		/// <summary>
		/// 출현 몬스터 수
		/// </summary>
		public int appearMonsterCount;
		
		/// <summary>
		/// 출현 몬스터의 베스트 스코어
		/// </summary>
		public int stageBestScore;
		
		/// <summary>
		/// 스테이지 베스트 플레이어별칭
		/// </summary>
		public string bestScorePlayerNickname;
		
		/// <summary>
		/// 내 베스트 스코어
		/// </summary>
		public int playerBestScore;
		
		/// <summary>
		/// 스테이지 출현 몬스터 정보(레어몬스터 포함)
		/// </summary>
		public List<MonsterCollectionData> stageAppearMonsters;
		
		/*1. 미끼 */
		/// <summary>
		/// 미끼리스트
		/// </summary>
		public List<BaitProduct> baitProducts;
		
		/// <summary>
		/// 파워레벨 구입 가격
		/// </summary>
		public int powerElixirPrice;
		
		/// <summary>
		/// 파워레벨 구입 재화 타입
		/// </summary>
		public MoneyType powerElixirMoneyType;

		/// <summary>
		/// 체력레벨 구입 가격
		/// </summary>
		public int hpElixirPrice;
		
		/// <summary>
		/// 체력레벨 구입 재화타입
		/// </summary>
		public MoneyType hpElixirMoneyType;
		
		/// <summary>
		/// 방어레벨 구입 가격
		/// </summary>
		public int shieldMasterPrice;
		
		/// <summary>
		/// 방어레벨 구입 재화타입
		/// </summary>
		public MoneyType shieldMasterMoneyType;
		
		/// <summary>
		/// 시간레벨 구입 가격
		/// </summary>
		public int timeElixirPrice;
		
		/// <summary>
		/// 시간레벨 구입 재화타입
		/// </summary>
		public MoneyType timeElixirMoneyType;
		
		/// <summary>
		/// 스테이지 해금 몬스터 이름
		/// </summary>
		public string qualifyMonsterName;
		
		/// <summary>
		/// 데일리 이벤트로 진행 중인지 여부(데모 이후 사용안함)
		/// </summary>
		public bool dailyEvent;
		
		/// <summary>
		/// 하드모드 활성화 여부
		/// </summary>
		public bool isHardMode;
		
		/// <summary>
		/// 맵효과 있는지 없는지
		/// </summary>
		public bool needMapEffect;
		
		/// <summary>
		/// 입장 가능 여부
		/// </summary>
		public bool possibleCombat;
		
		/// <summary>
		/// 자동 전투 최대 설정 횟수
		/// </summary>
		public AutoCombatPrice autoCombatPrice;
		
		/// <summary>
		/// 출현하는 몬스터 레벨 텍스트
		/// </summary>
		public string appearMonsterLevelText;
		
	}
	
	/// <summary>
	/// Shared static tables, with separate normal and hard mode level texts. Nothing in this class
	/// fills them.
	/// </summary>
	public static class StageAppearMonsterInfo
	{
		/* 노말 스테이지 별 몬스터 레벨 최소 최대값 */
		public static  Dictionary<string, string> levelMinMaxHard = new Dictionary<string, string>();
		public static  Dictionary<string, string> levelMinMaxNormal = new Dictionary<string, string>();
	}
}
