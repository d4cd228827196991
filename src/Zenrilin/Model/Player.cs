using System;

namespace Zenrilin.Model
{
	/// <summary>
	/// The signed-in player, as the server sends it in the Player header of every answer (the
	/// nickname comes Base64-encoded; SessionUtil.SavePlayer decodes it).
	/// </summary>
	public class Player
	{
		public int playerNum;
		public string nickname;
		public int level;
		public int levelXp;
		public int levelupRemainXp;
		public int levelupProgressRate;			// percent of the way to the next level
		public int tier;
		public int reviveCount;
		public bool tierUpEnable;
		public TutorialStatus tutorialStatus;

		public int nep;
		public int tune;
		public int maxTune;
		public int tunePercent;
		public int chargeTune;					// tune charges bought today
		public int essence;
		public int maxEssence;
		public int essencePercent;
		public int chargeEssence;				// essence charges bought today
		public int gatcharPoint;
		public int maxGatcharPoint;
		public int gatcharMileage;
		public int gatcharMileageMax;

		public int freePremiumGatchar;			// 1: a free draw is ready
		public int freeBestGatchar;
		public int freeGemGatchar;
		public float premiumLeftTime;			// seconds until the next free draw
		public float bestLeftTime;
		public float gemLeftTime;

		public int usableCombatDeckCount;
		public int lastUseCombatDeckNum;
		public int maxDeckCost;
		public int baseHp;
		public int baseAttackPower;
		public int maxFriend;
		public short inventorySlot;
		public int gemInventorySlot;
		public int ownedMonsterCount;

		public int recentThemeNum;
		public int recentStageNum;
		public bool needConfirmAchievement;
		public bool needConfirmDailyMission;
		public PlayerRallyHistory playerRallyHistory;

		/// <summary>
		/// "ingame" while the tutorial battle has not been played (status NONE), else "main".
		/// </summary>
		public string TutorialSceneName
		{
			get { return tutorialStatus == TutorialStatus.NONE ? "ingame" : "main"; }
		}

		/// <summary>
		/// At the top level no experience is left to gain.
		/// </summary>
		public bool ReachMaxLevel()
		{
			return levelupRemainXp <= 0;
		}

		public int GetMoney(MoneyType type)
		{
			switch (type)
			{
				case MoneyType.TUNE: return tune;
				case MoneyType.ESSENCE: return essence;
				case MoneyType.NEP: return nep;
				case MoneyType.GATCHAR_POINT: return gatcharPoint;
			}
			return 0;
		}

		public bool HasMoney(MoneyType type, int amount)
		{
			return GetMoney(type) >= amount;
		}

		/// <summary>
		/// Tune, essence and gacha points have a ceiling; NEP never fills up.
		/// </summary>
		public bool HasFullMoney(MoneyType type)
		{
			switch (type)
			{
				case MoneyType.TUNE: return tune >= maxTune;
				case MoneyType.ESSENCE: return essence >= maxEssence;
				case MoneyType.GATCHAR_POINT: return gatcharPoint >= maxGatcharPoint;
			}
			return false;
		}

		/// <summary>
		/// Adds the amount (negative to pay) to the player's money on this side, so the header
		/// shows the price taken before the server's answer comes back.
		/// </summary>
		public void TakTakMoney(MoneyType type, int amount)
		{
			switch (type)
			{
				case MoneyType.TUNE: tune += amount; break;
				case MoneyType.ESSENCE: essence += amount; break;
				case MoneyType.NEP: nep += amount; break;
				case MoneyType.GATCHAR_POINT: gatcharPoint += amount; break;
			}
		}
	}
}
