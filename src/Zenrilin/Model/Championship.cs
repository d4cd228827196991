using System;

namespace Zenrilin.Model
{
    /// <summary>
    /// Player's position among total participants.
    /// </summary>
    public class ChampionshipMyRank
    {
        public long rank;
        public long total;
    }

    public class PlayerRallyHistory
    {
        public long num;
        public long rallyListNum;
        public long rallyNo;
        public long playerNum;
        public int themeNum;
        public int stageNum;
        public int rallyRankKind;
        public int clearKind;           // 클리어 종류. RallyClearKind 값 참조 - 0(실패) 또는 1(성공)
        public int clearPoint;          // 최고 기록
        public int nowPoint;            // 현재기록, 난이도 조절 용도(낮으면 쉬움 높으면 어려움)
        public int gemNum;
        public int gemLevel;
        public int monsterLevel;
        public int rallyStatus;         // 0(예약), 1(진행), 5(종료)
        public int targetMonsterNum;    // 타겟 몬스터 번호
        public MonsterRarity monsterRarity;
        public MonsterRarity targetMonsterRarity; // 타겟 몬스터 레어도
        public MonsterGrade targetMonsterGrade; // 타겟 몬스터 등급
        public MonsterType targetMonsterType; // 타겟 몬스터 종류(FIGHTER, WORKER)
        public RallyKind rallyKind;     // 잭팟종류
        public long leftTime;
        public int monsterCost;

        public ChampionshipRewardType compType; // 순위 조회 할 때 보상 타입

        /// <summary>
        /// Holds the decoded text; the serialized form only passes through the gemName setter.
        /// </summary>
        private string _gemName;        // 30미만 글자수 문자열, UTF8 문자열의 Base64 인코딩된 문자열
        private string _monsterName;    // 30미만 글자수 문자열, UTF8 문자열의 Base64 인코딩된 문자열

        public ChampionshipMyRank myRank; // 내 랭킹을 담아다나는 별도 구조체

        /// <summary>
        /// Defaults mean "no target" for grade, rarity and type, so an unset target never matches
        /// in IsTargetMonster.
        /// </summary>
        public PlayerRallyHistory()
        {
            targetMonsterGrade = MonsterGrade.NONE;
            targetMonsterRarity = MonsterRarity.UNKNOWN;
            targetMonsterType = MonsterType.NONE;
            monsterRarity = MonsterRarity.UNKNOWN;
            _monsterName = String.Empty;
            _gemName = String.Empty;
        }

        /// <summary>
        /// 타겟젬 이름
        /// </summary>
        public string gemName
        {
            get { return _gemName; }
            // Incoming value is Base64 of UTF-8 text and is stored decoded; invalid Base64 throws
            // FormatException. Assigning an already decoded name would decode it again.
            set { _gemName = !String.IsNullOrEmpty(value)
                  ? System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value))
                  : String.Empty; }
        }

        /// <summary>
        /// 타겟몬스터 이름
        /// </summary>
        public string monsterName
        {
            get { return _monsterName; }
            // Same decoding rule as gemName: null or empty becomes an empty string, bad Base64
            // throws.
            set { _monsterName = !String.IsNullOrEmpty(value)
                  ? System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(value))
                  : String.Empty; }
        }

        /// <summary>
        ///  타겟몬스터 존재여부 체크 유틸
        /// </summary>
        /// <param name="monsterNum">체크하고자 하는 몬스터 번호.</param>
        /// <param name="rarity">현재 몬스터의 레어도(몬스터 단일타겟(UNIQUE)에서 레어도 지정됬을 때 조건에 체크할 수 있다.)</param>
        /// <param name="grade">현재 몬스터의 등급(최소 등급 체크)</param>
        /// <param name="type">현재 몬스터의 타입(전투 또는 루어)</param>
        /// <param name="level">현재 몬스터의 레벨 (타겟 레벨이 0이면 무시, 그 외에는 넣어준 레벨보다 높을 때 만족)</param>
        /// <param name="passGradeLevelType">등급, 레벨, 타입 조건을 체크하지 않고 수행할 지 여부.</param>
        /// <returns>존재 여부.</returns>
        public bool IsTargetMonster(int monsterNum, MonsterRarity rarity, MonsterGrade grade, MonsterType type, int level, bool passGradeLevelType)
        {
            bool category = false;
            bool gradeCategory = false; // 등급 검증
            bool typeCategory = false;  // 타입 검증
            bool leverCategory = false;  // 레벨 검증

            // Dispatches on rallyNo cast to RallyKind, not on the rallyKind field; the two must
            // agree for the check to pick the right branch.
            switch ((RallyKind)this.rallyNo)
            {
                case RallyKind.MONSTER_TYPE:
                    // UNKNOWN as target rarity means no rarity target, so nothing matches in this
                    // branch.
                    if (this.targetMonsterRarity != MonsterRarity.UNKNOWN && rarity == this.targetMonsterRarity)
                    {
                        category = true;
                        if (grade >= this.targetMonsterGrade)
                        {
                            gradeCategory = true;
                        }
                        if (this.targetMonsterType == MonsterType.NONE)
                        {
                            typeCategory = true;
                        }
                        else
                        {
                            typeCategory = this.targetMonsterType == type;
                        }
                        // The bypass only applies after rarity already matched; it cannot make a
                        // wrong-rarity monster count.
                        if (passGradeLevelType)
                        {
                            gradeCategory = true;
                            typeCategory = true;
                        }
                    }
                    // 레어도만 체크함 타겟 레어도 다름 하면 false
                    return category && gradeCategory && typeCategory;
                case RallyKind.SINGLE_MONSTER:
                    if (this.targetMonsterNum != 0 && this.targetMonsterNum == monsterNum)
                    {
                        category = true;
                        // A target level of 0 means no level requirement; otherwise the monster
                        // needs at least that level, e.g. target 20 passes level 20 and 25, fails
                        // 19.
                        if (this.monsterLevel == 0)
                        {
                            leverCategory = true;
                        }
                        else
                        {
                            leverCategory = this.monsterLevel <= level;
                        }
                        if (grade >= this.targetMonsterGrade)
                        {
                            gradeCategory = true;
                        }
                        if (this.targetMonsterType == MonsterType.NONE)
                        {
                            typeCategory = true;
                        }
                        else
                        {
                            typeCategory = this.targetMonsterType == type;
                        }
                        if (passGradeLevelType)
                        {
                            leverCategory = true;
                            gradeCategory = true;
                            typeCategory = true;
                        }
                    }
                    // 즙중몬만 체크함, 마지막에 다 체크
                    return category && leverCategory && gradeCategory && typeCategory;
                // Grade must equal the target exactly here, unlike the minimum-grade check in the
                // other branches, and passGradeLevelType is ignored.
                case RallyKind.GRADE:
                    if (this.targetMonsterGrade != MonsterGrade.NONE && grade == this.targetMonsterGrade)
                    {
                        gradeCategory = true;
                        if (this.monsterLevel == 0)
                        {
                            leverCategory = true;
                        }
                        else
                        {
                            leverCategory = this.monsterLevel <= level;
                        }
                        if (this.targetMonsterType == MonsterType.NONE)
                        {
                            typeCategory = true;
                        }
                        else
                        {
                            typeCategory = this.targetMonsterType == type;
                        }
                    }
                    // 등급만 체크함, 끝가지 관계 없이 나옴
                    return gradeCategory && leverCategory && typeCategory;
                // Cost and element rallies never count a monster as a target.
                case RallyKind.COST:
                    return false;
                case RallyKind.ELEMENT:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        ///  타겟젬 여부 체크 유틸
        /// </summary>
        /// <param name="num">젬 종류.</param>
        /// <param name="level">젬 레벨.</param>
        /// <returns>타겟젬인지.</returns>
        public bool IsTargetGem(int num, int level)
        {
            // Also dispatches on rallyNo; every kind other than the two gem kinds returns false.
            switch ((RallyKind)this.rallyNo)
            {
                case RallyKind.GEM_NUM:
                    if (num == this.gemNum)
                    {
                        return true;
                    }
                    break;
                case RallyKind.GEM_LEVEL:
                    // gemLevel is a minimum, e.g. target 3 accepts levels 3 and above.
                    if (level >= this.gemLevel)
                    {
                        return true;
                    }
                    break;
            }
            return false;
        }
    }

    /// <summary>
    /// 루어챔피온십 랭킹 정보.
    /// </summary>
    public class RallyRank
    {
        /// <summary>
        /// 기록.
        /// </summary>
        public int point;

        /// <summary>
        /// 순위.
        /// </summary>
        public int rank;

        /// <summary>
        /// 전체 참가자 수.
        /// </summary>
        public int total;

        /// <summary>
        /// 기록을 세운 시간. 랭킹 동점자를 구분하는 데 사용된다.
        /// </summary>
        public long time;

        public string nickname;

        /// <summary>
        /// 로컬 클라이언트에서 구분자로 사용된다. 게임 서버에 전송되지 않는다.
        /// </summary>
        public int playerNum;

        /// <summary>
        /// 현재 챔피온십에 부활 횟수
        /// </summary>
        public int reviveCount;
    }
}
