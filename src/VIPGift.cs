using System.Collections.Generic;
using UnityEngine;

using Zenrilin.Model;

public class IapResult
{
    /// <summary>
    /// Zero means the purchase succeeded; any other value is a failure.
    /// </summary>
    public int result;                  // 성공여부(canBuy)  : 0 성공, 0 아니면 실패. 결과창 출력.
    public int vipLevel;                // 구매후 vp 레벨
    public bool vipLevelUp;             // VIP 레벨업 여부

    public IapResult() { }

    public bool IsVIPLevelUp { get { return vipLevelUp; } }

    public int VipLevel {  get { return vipLevel; } }
}

public class VIPInfo
{
    public int vipLevel;                // 현재 vp 레벨
    public int vipPoint;                // 현재 vp 누적 점수

    public int nextPoint;               // 다음 VIP까지 필요한 포인트
    public List<VipGift> vipGift;       // vip 레벨별 보상 정보

    public VIPInfo() { }

    // 레벨의 시작 포인트 반환(기준포인트)
    public int GetCurrentStartPoint(int vipLevel)
    {
        if (vipLevel > 0 && vipGift != null)
        {
            VipGift gift = vipGift.Find((g) => { return g.vipLevel == vipLevel; } );
            if (gift != null)
            {
                return gift.vipPoint;
            }
        }
        return 0;
    }

    // 이전 레벨의 시작 포인트 반환
    public int GetPrevPoint(int vipLevel)
    {
        if (vipLevel > 0 && vipGift != null)
        {
            VipGift gift = vipGift.Find((g) => { return g.vipLevel == vipLevel - 1; });
            if (gift != null)
            {
                return gift.vipPoint;
            }
        }
        return 0;
    }

    public VipGift GetGift(int vipLevel)
    {
        if (vipGift != null)
        {
            // Returns null when the list is null or has no entry for the level.
            return vipGift.Find((g) => { return g.vipLevel == vipLevel; });
        }

        return null;
    }
}

public class VIPDaily
{
    public long playerNum;
    public int freeTune;                 // 무료 음양술 잔여 횟수
    public int freeEssence;              // 무료 환생포 잔여 횟수
    public int growBonus;                // 순성단 추가보상 잔여횟수
    public int fatherHelp;               // 무료 아버지 호출 횟수
    public int vipLevel;                 // 일일보상 계산시 vip 레벨
    public int giveBait;                 // 일일 보상 미끼
    public int luckyCount;               // 일일 보상 횟수

    public VIPDaily()
    {
    }
}

public class VIPFree
{
    public int retryCount;               // 무료 상성 감도
    public int raidFreeJoin;             // 무료 레이드 기회
    public int premiumGrow;              // 속전속결 남은 횟수
    public int freeShield;               // 무료 가드 횟수
    public int freeAutoCombat;           // 무료 자동전투 횟수
    public int freeHoleSameMonster;      // 무료 동일 괴수 소환
    public int freeHoleRetry;            // 무료 재시도 횟수
    public int freeHoleJoin;             // 무료 토벌 횟수

    public VIPFree()
    {
    }
}

public class VIPRetention
{
    public int vipLevel;                 // 즉시 참가 VIP 레벨
    public int raidWaitTime;             // 참가 대기 시간 단축
    public int addCombatXp;              // 전투 경험치 추가 보상
    public int holeJoinMax;              // 최대 토벌 횟수

    public VIPRetention()
    {
    }
}

public class VipGift
{
    /// <summary>
    /// Several gifts can come back at once when some levels were skipped without their rewards
    /// being claimed.
    /// </summary>
    public int vipLevel;                 // 현재 VIP 레벨. 기어차기로 보상을 받지 않은 레벨이 있을 경우 상위 레벨 보상을 여러개 반환할 수 있다.
    public int vipPoint;                 // 해당 레벨의 시작 포인트

    public int baitDay;                  // 일일 미끼 지급일
    public int baitNum;                  // 일일 미끼 수량
    public int baitCount;                // 일일 미끼+배수 수량
    public string baitName;              // 일일 미끼 명

    public int retryCount;               // 무료 상성 감도
    public int raidFreeJoinCount;        // 1회 오픈시 무료 입장 횟수
    public int raidWaitJoinTimeSecond;   // 참가 대기 시간 단축 시간(초)

    public int chargeTuneAbleCount;      // 일일 무료 음양술 + A 횟수
    public int chargeEssenceAbleCount;   // 일일 무료 환생포 + A 횟수
    public int growBonusCount;           // 순성단시 경험치,강화 보정치가 B배가 되는 횟수B
    
    public int premiumUpgradeCount;      // 속전속결 예약 무료 횟수
    public int addXpPoint;               // 무료 지급 부적 경험치
    public int addCombatXp;              // 전투 결과에 더해질 경험치량

    public int freeShieldCount;          // 부적 부스팅 1회 무료횟수

    public int gatcharMileagePoint;      // 기연 보너스

    public List<int> monsterNums;        // 1회 지급 괴수NUM
    public List<int> monsterCount;       // 1회 지급 괴수수량(MONSTER_DATA)
    public List<MonsterCollectionData> monsterList;

    public List<int> gemNums;            // 1회 지급 기운방울ID
    public List<int> gemLevels;          // 1회 지급 기운방울레벨
    public List<int> gemCount;           // 1회 지급 기운방울수량(GEM_data)

    public int autoCombatCount;
    public int holeFreeSameMonsterCount;
    public int holeFreeRetryCount;
    public int holeFreeJoinCount;
    public int holeMaxJoinCount;
    public int fatherHelpCount;

    public int luckyChanceCount;

    public VipGift()
    {
    }

    /// <summary>
    /// The bait gift needs both a day and an amount above zero. Monster and gem gifts need a list
    /// with at least one entry.
    /// </summary>
    public bool HasBonus(VIP_GIFT_TYPE type)
    {
        switch (type)
        {
            case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
                return (baitDay > 0 && baitNum > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:
                return (retryCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:
                return (raidFreeJoinCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
                return (raidWaitJoinTimeSecond > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:
                return (chargeTuneAbleCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:
                return (chargeEssenceAbleCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:
                return (growBonusCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
                return (premiumUpgradeCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP:
                return (addXpPoint > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:
                return (freeShieldCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS:
                return (gatcharMileagePoint > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER:
                return (monsterNums != null && monsterNums.Count > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM:
                return (gemNums != null && gemNums.Count > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO:
                return (autoCombatCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:
                return (holeFreeRetryCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:
                return (holeFreeSameMonsterCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:
                return (holeFreeJoinCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:
                return (holeMaxJoinCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER:
                return (fatherHelpCount > 0);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS:
                return (luckyChanceCount > 0);
        }

        return false;
    }

    public int GetGiftCount(VIP_GIFT_TYPE type)
    {
        switch (type)
        {
            case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
                // For bait this returns baitDay, not the amount. The amount shown in GetInfoLabel
                // is baitCount.
                return baitDay;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:
                return retryCount;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:
                return raidFreeJoinCount;

            case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
                return raidWaitJoinTimeSecond;

            case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:
                return chargeTuneAbleCount;

            case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:
                return chargeEssenceAbleCount;

            case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:
                return growBonusCount;

            case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
                return premiumUpgradeCount;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP:
                return addXpPoint;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:
                return freeShieldCount;

            case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS:
                return gatcharMileagePoint;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER:
                // Monster and gem gifts count list entries, not the total amount.
                return monsterNums != null ? monsterNums.Count : 0;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM:
                return gemNums != null ? gemNums.Count : 0;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO:
                return autoCombatCount;

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:
                return holeFreeRetryCount;

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:
                return holeFreeSameMonsterCount;

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:
                return holeFreeJoinCount;

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:
                return holeMaxJoinCount;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER:
                return fatherHelpCount;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS:
                return luckyChanceCount;
        }

        return 0;
    }

    public string GetInfoLabel(VIP_GIFT_TYPE type)
    {
        // The enum name is used as the localisation key. Each format must take the arguments
        // passed below, or string.Format throws.
        string infoText = Localization.Localize(type.ToString());

        switch (type)
        {
            case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
                return string.Format(infoText, baitName, baitCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:
                return string.Format(infoText, retryCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:
                return string.Format(infoText, raidFreeJoinCount);

            case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
                return string.Format(infoText, raidWaitJoinTimeSecond);

            case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:
                return string.Format(infoText, chargeTuneAbleCount);
                
            case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:
                return string.Format(infoText, chargeEssenceAbleCount);

            case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:
                return string.Format(infoText, growBonusCount);

            case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
                return string.Format(infoText, premiumUpgradeCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP:
                return string.Format(infoText, addXpPoint);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:
                return string.Format(infoText, freeShieldCount);

            // The gacha bonus, monster and gem texts take no numbers.
            case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS:
                return infoText;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO:
                return string.Format(infoText, autoCombatCount);
            
            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:
                return string.Format(infoText, holeFreeRetryCount);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:
                return string.Format(infoText, holeFreeSameMonsterCount);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:
                return string.Format(infoText, holeFreeJoinCount);

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:
                return string.Format(infoText, holeMaxJoinCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER:
                return string.Format(infoText, fatherHelpCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS:
                return string.Format(infoText, luckyChanceCount);

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER:
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM:
                return infoText;
            
        }

        // Types with no case here give null, while GetGiftCount gives 0 and HasBonus gives false.
        return null;
    }

    /// <summary>
    /// Says how each reward is granted: daily item, daily refill, one-time count, one-time item, or
    /// passive. Types not listed give NONE.
    /// </summary>
    public static VIP_GIFT_CATEGORY GetGiftCategory(VIP_GIFT_TYPE type)
    {
        switch (type)
        {
            // 일일 
            case VIP_GIFT_TYPE.VIP_GIFT_BAIT:
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_DAILY_BONUS:
                return VIP_GIFT_CATEGORY.PERIOD_DAILY_ITEM;

            // 1회 풀수량
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY:     // vip.getWeaknessRetryCount 부터 남은 횟수 사용
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID:      // vip.getRaidBonusCount 부터 남은 횟수 사용
                return VIP_GIFT_CATEGORY.ONETIME_COUNT;

            // 패시브
            case VIP_GIFT_TYPE.VIP_GIFT_RAID_SHORT_WAIT:
                return VIP_GIFT_CATEGORY.PASSIVE;

            // 일일 리필 됨.
            case VIP_GIFT_TYPE.VIP_GIFT_TUNE_COUNT:     // vip 날짜검사 후 리필, 리필타입
            case VIP_GIFT_TYPE.VIP_GIFT_ESSENCE_COUNT:  // vip 날짜검사 후 리필, 리필타입
            case VIP_GIFT_TYPE.VIP_GIFT_GROW_BONUS:     // vip 날짜검사 후 리필해서 사용, 순성단 보너스에서 사용
                return VIP_GIFT_CATEGORY.PERIOD_DAILY_COUNT;

            // 과금 후 적용 되는 것이어서 보상 선택시 체크할 필요 없음.
            case VIP_GIFT_TYPE.VIP_GIFT_UPGRADE_DISCOUNT:
                return VIP_GIFT_CATEGORY.ONETIME_COUNT;

            // 아이템 지급
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_EXP:           // 1회 지급 아이템 type, 1회 지급 아이템 count
                return VIP_GIFT_CATEGORY.ONETIME_ITEM;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_SHIELD:   // 남은 횟수 사용, 부스팅시 사용
                return VIP_GIFT_CATEGORY.ONETIME_COUNT;

            case VIP_GIFT_TYPE.VIP_GIFT_GACHA_BONUS:        // 마일리지 증가량 적용
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_MONSTER:
            case VIP_GIFT_TYPE.VIP_GIFT_FREE_GEM:
                return VIP_GIFT_CATEGORY.ONETIME_ITEM;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_ITEM_AUTO:         // vip.getAutoCombatCount 남은 횟수 사용
            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT:    // vip.getHoleFreeSameMonsterCount 남은 횟수 사용
            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RETRY:       // vip.getHoleFreeRetryCount  남은 횟수 사용
            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_COMBAT:      // vip.getHoleFreeJoinCount 남은 횟수 사용
                return VIP_GIFT_CATEGORY.ONETIME_COUNT;

            case VIP_GIFT_TYPE.VIP_GIFT_TOWER_MAX:          // 최대도전횟수 추가(VIP_GIFT_TYPE_TowerJoinMax)
                return VIP_GIFT_CATEGORY.PASSIVE;

            case VIP_GIFT_TYPE.VIP_GIFT_FREE_FATHER:      // VIP한테 받아오는거
                return VIP_GIFT_CATEGORY.PERIOD_DAILY_COUNT;
        }

        return VIP_GIFT_CATEGORY.NONE;
    }
}
