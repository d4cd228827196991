using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenrilin.Model
{
    public class BaitCollectionData
    {
        public short baitNum; // 찌 번호
        public BaitType baitType; // 찌 종류, @see MonsterType
        public string baitName; // 찌 이름
        public string baitDescription; // 찌 설명
        public bool possibleProduct;            // 찌 생산 가능 유무(주/부재료 몬스터 보유 여부)
        public SimpleMonster firstWorker;       // 주재료 몬스터
        public bool firstWorkerOwned;           // 주재료 몬스터 보유 여부
        public SimpleMonster secondWorker;      // 부재료 몬스터
        public bool secondWorkerOwned;          // 부재료 몬스터 보유 여부
        public SimpleMonster thirdWorker;       // 추재료 몬스터
        public bool thirdWorkerOwned;           // 추재료 몬스터 보유 여부
        public SimpleMonster targetMonster;     // 타겟 몬스터
        public bool targetMonsterOwned;         // 타겟 몬스터 보유 여부
        public List<ThemeStageInfo> targetStageInfos; // 타겟 몬스터가 나오는 테마 & 스테이지 리스트
    }

    public class CollectionInfo
    {
        public int monsterCount;                // 몬스터 종류 수
        public int captureMonsterCount;         // 획득한 몬스터 수
        public List<MonsterCollectionData> monsters; // 콜렉션 몬스터 목록
    }

    public class MonsterCollectionData
    {
        public short monsterNum; // 몬스터 번호
        public string monsterRarity;        // 몬스터 레어리티
        /// <summary>
        /// Parsed on every read; null or empty gives UNKNOWN, while a name not in MonsterRarity
        /// throws.
        /// </summary>
        public MonsterRarity rarity { get { return String.IsNullOrEmpty(monsterRarity) ? MonsterRarity.UNKNOWN : (MonsterRarity)Enum.Parse(typeof(MonsterRarity), monsterRarity); } }
        public short deckCost; // 몬스터 배치 코스트, @see SimpleMonster.deckCost
        public MonsterGrade monsterGrade; // 몬스터 등급 @see SimpleMonster.monsterGrade
        public string monsterName; // 몬스터 이름 @see SimpleMonster.monsterName
        public string monsterStory; // 몬스터 스토리
        public bool captureFighterType; // 전투 타입 획득 여부, fighterStat의 null 여부를 참조해도 된다.
        public bool captureWorkerType; // 루어 타입 획득 여부 @see SimpleMonster.visible workerStat의 null 여부를 참조해도 된다.
        public bool owned; // 획득 여부 `captureFighterType == true || captureWorkerType == true` 이면 true
        public MonsterStat fighterStat; // 전투 몬스터 - 현재 레벨 스탯 @see SimpleMonster.monsterStat
        public MonsterStat workerStat; // 루어 몬스터 - 현재 레벨 스탯 @see SimpleMonster.monsterStat
        public MonsterStat maxLevelFightStat; // 만렙 전투 몬스터 초각성 포함 스탯 @see SimpleMonster.monsterStat
        public MonsterStat maxLevelWorkerStat; // 만렙 루어 몬스터 초각성 포함 스탯 @see SimpleMonster.monsterStat
        public List<CombatSkill> combatSkills; // 전투 몬스터 스킬
        public List<WorkerSkill> workerSkills; // 루어 몬스터 스킬
        public List<ThemeStageInfo> appearThemes; // 출현 테마
        public List<BaitCollectionData> baits; // 루어 몬스터로 만들 수 있는 찌 목록
        public bool awaken; // 초각성 여부
        public bool newCollected; // 신규 획득 여부
        public bool collectedByCombat; // 전투로 획득했는지 여부.
        public string imgUrl; // 몬스터 각성 전 아이콘 이미지 URL
        public string awakenImgUrl; // 몬스터 각성 후 아이콘 이미지 URL
        public bool unique; // 고유 몬스터 여부.
        public bool eventStageAppear; // 이벤트 스테이지에 출현 여부.
        public bool disableFrame; // 프레임 사용 여부.
        public bool misteryMonster; // 미스테리 몬스터 여부.

        /// <summary>
        /// Copies only number and rarity; every other field keeps its default. This is an instance
        /// method, but it ignores this.
        /// </summary>
        public MonsterCollectionData FromMonster(Monster monster)
        {
            return new MonsterCollectionData
            {
                monsterNum = (short) monster.monsterNum, 
                monsterRarity = monster.monsterRarity
            };
        }

        public SimpleMonster ToSimpleMonster()
        {
            return SimpleMonster.Create(this);
        }

        public SimpleMonster ToSimpleMonster(bool awaken, MonsterType type = MonsterType.FIGHTER)
        {
            return SimpleMonster.Create(this, awaken, type);
        }
    }

    public class SimpleMonster
    {
        // 몬스터 정렬 설정.
        private static CultureInfo chineseCultureInfo = new CultureInfo("zh-CN");
        private static readonly MonsterStat emptyStat = new MonsterStat();
        /// <summary>
        /// For each primary sort field, lists the tie-break fields in order. Compare applies them
        /// left to right and stops at the first difference.
        /// </summary>
        public static Dictionary<MonsterField, MonsterField[]> SortOrder =
            new Dictionary<MonsterField, MonsterField[]> {
                {MonsterField.MONSTER_RARITY, new[] {MonsterField.MONSTER_RARITY, MonsterField.MONSTER_NAME, MonsterField.MONSTER_GRADE, MonsterField.LEVEL}},
                {MonsterField.LEVEL, new[] {MonsterField.LEVEL, MonsterField.MONSTER_RARITY, MonsterField.MONSTER_NAME}},
                {MonsterField.MONSTER_GRADE, new[] {MonsterField.MONSTER_GRADE, MonsterField.MONSTER_RARITY, MonsterField.LEVEL}},
                {MonsterField.MONSTER_NAME, new[] {MonsterField.MONSTER_NAME, MonsterField.LEVEL, MonsterField.MONSTER_GRADE}},
                {MonsterField.ATTACK_POWER, new[] {MonsterField.ATTACK_POWER, MonsterField.MONSTER_RARITY, MonsterField.LEVEL}},
                {MonsterField.DILIGENCY, new[] {MonsterField.DILIGENCY, MonsterField.MONSTER_RARITY, MonsterField.LEVEL}}, // 루어력 -> 근면도 변경.
                {MonsterField.HP, new[] {MonsterField.HP, MonsterField.MONSTER_RARITY, MonsterField.LEVEL}},
                {MonsterField.CREATE_DTM, new[] {MonsterField.CREATE_DTM, MonsterField.MONSTER_RARITY, MonsterField.LEVEL}},
                {MonsterField.MONSTER_COST, new[] {MonsterField.MONSTER_COST, MonsterField.MONSTER_RARITY, MonsterField.MONSTER_GRADE}}
            };

        public int monsterNum; // 몬스터 번호
        public string monsterRarity; // 몬스터 레어도
        public MonsterRarity rarity
        {
            get
            {
                // Missing rarity maps to UNKNOWN so sorting never throws on empty data; a non-enum
                // name still throws.
                if (String.IsNullOrEmpty(monsterRarity))
                {
                    return MonsterRarity.UNKNOWN;
                }
                return (MonsterRarity)Enum.Parse(typeof(MonsterRarity), monsterRarity);
            }
        }
        public MonsterType monsterType; // 몬스터 타입 (전투, 루어)

        /// <summary>
        /// Create(MonsterCollectionData) sets this false when neither the fighter nor the worker
        /// form has been captured.
        /// </summary>
        public bool visible = true; // 숨김상태. 동생을 보유하지 않은 만각몹의 경우값이 false 된다.
        public string monsterName; // 몬스터 이름
        public MonsterGrade monsterGrade; // 몬스터 등급
        public MonsterStat monsterStat = new MonsterStat(); // 몬스터 Stat
        public int level; // 몬스터 레벨
        public bool awaken; // 초각성 몬스터 여부
        public int deckCost; // 덱 코스트. 원핸드몬스터 = 1. 투핸드몬스터 = 2
        public List<MonsterDeck> monsterDecks; // 몬스터에 배치된 인연 리스트

        public bool newCollected; // 콜렉션에서 사용하는 New.
        public long createDtm; // 몬스터 생성 날짜. 정렬 순서에 사용한다.
        public string imgUrl; // 몬스터 아이콘 이미지 URL
        public string awakenImgUrl; // 몬스터 각성 후 아이콘 이미지 URL
        public bool eventStageAppear; // 이벤트 스테이지에 출현 여부.

        public int lockSell; // 몬스터 판매 잠금 설정.

        public SimpleMonster()
        {}

        /// <summary>
        /// 몬스터의 정렬순서를 지원하는 FIELD 값
        /// </summary>
        public enum MonsterField
        {
            MONSTER_RARITY, // 레어리티
            LEVEL, // 레벨
            MONSTER_GRADE, // 몬스터 등급
            MONSTER_NAME, // 몬스터 이름
            ATTACK_POWER, // 공격력
            DILIGENCY, // 근면도
            HP, // 체력
            CREATE_DTM, // Date
            MONSTER_COST //Cost
        }

        /// <summary>
        /// MONSTER_COST has no case and falls through to default, returning null.
        /// </summary>
        public object GetField(MonsterField field)
        {
            switch (field)
            {
                case MonsterField.MONSTER_NAME:
                    return monsterName;
                case MonsterField.MONSTER_RARITY:
                    return rarity;
                case MonsterField.LEVEL:
                    return level;
                case MonsterField.MONSTER_GRADE:
                    return monsterGrade;
                case MonsterField.ATTACK_POWER:
                    // Throws if monsterStat is null, which Create(MonsterCollectionData) can
                    // produce when the chosen stat is absent.
                    return monsterStat.attackPower;
                case MonsterField.DILIGENCY:
                    return monsterStat.diligency;
                case MonsterField.CREATE_DTM:
                    return createDtm;
                case MonsterField.HP:
                    return monsterStat.hp;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Null monsters sort after all others and two nulls are equal. Numeric fields are negated
        /// to give descending order; the name field alone ascends.
        /// </summary>
        public static int Compare(SimpleMonster m1, SimpleMonster m2, MonsterField[] fields)
        {
            if (m1 == null)
                return m2 == null ? 0 : 1;
            if (m2 == null)
                return -1;
            foreach (var field in fields)
            {
                int result = 0;
                switch (field)
                {
                    case MonsterField.MONSTER_RARITY:
                        result = -m1.rarity.CompareTo(m2.rarity);
                        break;
                    case MonsterField.LEVEL:
                        result = -m1.level.CompareTo(m2.level);
                        break;
                    case MonsterField.MONSTER_GRADE:
                        result = -m1.monsterGrade.CompareTo(m2.monsterGrade);
                        break;
                    case MonsterField.MONSTER_NAME:
                        // Names compare under zh-CN culture rules, so the order can differ from
                        // ordinal order.
                        result = string.Compare(m1.monsterName, m2.monsterName, false, chineseCultureInfo);
                        break;
                    case MonsterField.ATTACK_POWER:
                        result = -(m1.monsterStat ?? emptyStat).attackPower.CompareTo((m2.monsterStat ?? emptyStat).attackPower);
                        break;
                    case MonsterField.DILIGENCY:
                        result = -(m1.monsterStat ?? emptyStat).diligency.CompareTo((m2.monsterStat ?? emptyStat).diligency);
                        break;
                    case MonsterField.HP:
                        result = -(m1.monsterStat ?? emptyStat).hp.CompareTo((m2.monsterStat ?? emptyStat).hp);
                        break;
                    case MonsterField.CREATE_DTM:
                        result = -m1.createDtm.CompareTo(m2.createDtm);
                        break;
                    case MonsterField.MONSTER_COST:
                        result = -m1.deckCost.CompareTo(m2.deckCost);
                        break;
                }
                // The first field that differs decides; if all fields tie, the result is 0 and the
                // sort order among those monsters is left to the caller.
                if (result != 0)
                    return result;
                
            }
            return 0;
        }
        /// <summary>
        /// Placeholder monster for a bare number: R1, grade D, level 1, cost 1, named "UNKNOWN".
        /// </summary>
        public static SimpleMonster Create(int monsterNum)
        {
            SimpleMonster monster = new SimpleMonster();
            monster.monsterNum = monsterNum;
            monster.monsterRarity = MonsterRarity.R1.ToString();
            monster.monsterType = MonsterType.FIGHTER;
            monster.monsterName = "UNKNOWN";
            monster.monsterGrade = MonsterGrade.D;
            monster.level = 1;
            monster.awaken = false;
            monster.deckCost = 1;
            monster.lockSell = 0;

            return monster;
        }


        /// <summary>
        /// Stats and deck list are shared by reference with the source Monster, not copied.
        /// </summary>
        public static SimpleMonster Create(Monster m)
        {
            SimpleMonster monster = new SimpleMonster
            {
                monsterNum = m.monsterNum,
                monsterRarity = m.monsterRarity,
                monsterType = m.monsterType,
                monsterName = m.monsterName,
                monsterGrade = m.monsterGrade,
                level = m.level,
                awaken = m.awaken,
                deckCost = m.deckCost,
                monsterStat = m.monsterStat,
                monsterDecks = m.monsterDecks,
                createDtm = m.CreateDtm,
                newCollected = m.newCollected,
                lockSell = m.lockSell,
                imgUrl = m.imgUrl,
                awakenImgUrl = m.awakenImgUrl,
            };
            return monster;
        }

        public static SimpleMonster Create(MonsterCollectionData data, bool awaken, MonsterType type = MonsterType.FIGHTER)
        {
            SimpleMonster simple = new SimpleMonster();
            simple.monsterNum = data.monsterNum;
            simple.monsterRarity = data.monsterRarity;
            simple.monsterType = type;
            simple.newCollected = data.newCollected;
            simple.monsterName = data.monsterName;
            simple.monsterGrade = data.monsterGrade;
            simple.awaken = awaken;
            simple.deckCost = data.deckCost;
            simple.imgUrl = data.imgUrl;
            simple.awakenImgUrl = data.awakenImgUrl;
            simple.eventStageAppear = data.eventStageAppear;
            if(awaken)
            {
                simple.monsterGrade = MonsterGrade.S;
                // Max level is rarity index × 10 + 10, e.g. index 3 gives level 40. The awakened
                // form is also forced to grade S, replacing the data grade.
                simple.level = ((int)simple.rarity) * 10 + 10;
                // The stat object is shared with the collection data; it may be null if the server
                // left out max-level stats.
                simple.monsterStat = simple.monsterType == MonsterType.FIGHTER ? data.maxLevelFightStat : data.maxLevelWorkerStat;
            }
            else
            {
                simple.level = 1;
                simple.monsterStat = simple.monsterType == MonsterType.FIGHTER ? data.fighterStat : data.workerStat;
            }
            simple.visible = data.captureFighterType || data.captureWorkerType;
            return simple;
        }

        public static SimpleMonster Create(MonsterCollectionData data)
        {
            // Always builds the fighter form, with awaken taken from the collection entry.
            return Create(data, data.awaken, MonsterType.FIGHTER);
        }

        public static SimpleMonster Create(Enemy enemy)
        {
            MonsterStat stat = new MonsterStat();
            SimpleMonster sm = new SimpleMonster();
            sm.monsterNum = enemy.monsterNum;
            sm.monsterRarity = enemy.monsterRarity.ToString();
            sm.monsterType = enemy.monsterType;
            sm.monsterName = enemy.monsterName;
            sm.monsterGrade = enemy.monsterGrade;
            sm.level = enemy.level;
            sm.deckCost = enemy.deckCost;
            sm.monsterStat = stat;

            // Enemy hp and attack are narrowed to short; values above 32767 wrap around.
            stat.hp = (short) enemy.hp;
            stat.attackPower = (short) enemy.attackPower;
            stat.criticalAttackRate = enemy.criticalAttackRate;
            stat.criticalAttackFactor = enemy.criticalAttackFactor;

            return sm;
        }
    }
}
