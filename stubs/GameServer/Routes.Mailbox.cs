// Stand-in for the game's server: the post box and the player's VIP tier. Each account's post box
// starts with data.json's items; claiming one adds it to the player and removes it. The VIP tier
// follows the account's VIP points through data.json's tiers (each gift's vipPoint is where its
// tier starts); the daily extra charges, the free uses (less today's) and the retention rows are
// the tiers' gifts.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	/// <summary>A post box item with the lure it holds (a BAIT_PRODUCT item).</summary>
	public class Mail : MailboxItem
	{
		public int baitNum;
	}

	public partial class Data
	{
		public List<Mail> mailbox;
	}

	public partial class Account
	{
		public List<Mail> mail;
		public int? vipPoint;
		public string vipDate;			// the day the charges and free uses below count for
		public Dictionary<VIP_GIFT_TYPE, int> freeUsed = new Dictionary<VIP_GIFT_TYPE, int>();
	}

	public partial class World
	{
		void AddMailboxRoutes()
		{
			routes["/api/mailbox/list"] = c => new MailboxList { totalCount = MailOf(c.Player).Count, mailboxList = new List<MailboxItem>(MailOf(c.Player)) };
			routes["/api/mailbox/update"] = c => TakeMail(c, c.Int("mailboxNum"));
			routes["/api/player/vipinfo"] = c => Vip(c.Player);
			routes["/api/player/vipdaily"] = c => Daily(c.Player);
			routes["/api/player/vipfree"] = c => Free(c.Player);
			routes["/api/player/vipretention"] = c => data.vipInfo.vipGift.ConvertAll(g => new VIPRetention { vipLevel = g.vipLevel, raidWaitTime = g.raidWaitJoinTimeSecond, addCombatXp = g.addCombatXp, holeJoinMax = g.holeMaxJoinCount });
		}

		/// <summary>The gift of the account's tier (an empty one below the first).</summary>
		VipGift TierGift(Account account)
		{
			VIPInfo info = Vip(account);
			return info.vipGift.Find(g => g.vipLevel == info.vipLevel) ?? new VipGift();
		}

		/// <summary>A new day starts the money charges and the VIP free uses anew.</summary>
		void NewDay(Account account)
		{
			if (account.vipDate == Today)
				return;
			account.vipDate = Today;
			account.player.chargeTune = account.player.chargeEssence = 0;
			account.freeUsed.Clear();
		}

		int FreeUsed(Account account, VIP_GIFT_TYPE type)
		{
			int used;
			return account.freeUsed.TryGetValue(type, out used) ? used : 0;
		}

		/// <summary>Takes one of today's free uses of the tier when one is left; false: none left.</summary>
		bool UseFree(Account account, VIP_GIFT_TYPE type, int tierCount)
		{
			NewDay(account);
			if (FreeUsed(account, type) >= tierCount)
				return false;
			account.freeUsed[type] = FreeUsed(account, type) + 1;
			return true;
		}

		/// <summary>The tier's daily extra charges and bonuses.</summary>
		VIPDaily Daily(Account account)
		{
			NewDay(account);
			VipGift gift = TierGift(account);
			return new VIPDaily { playerNum = account.player.playerNum, vipLevel = gift.vipLevel, freeTune = gift.chargeTuneAbleCount, freeEssence = gift.chargeEssenceAbleCount, growBonus = gift.growBonusCount, fatherHelp = gift.fatherHelpCount, luckyCount = gift.luckyChanceCount };
		}

		/// <summary>The tier's free uses, less those taken today.</summary>
		VIPFree Free(Account account)
		{
			NewDay(account);
			VipGift gift = TierGift(account);
			return new VIPFree
			{
				retryCount = gift.retryCount - FreeUsed(account, VIP_GIFT_TYPE.VIP_GIFT_FREE_RETRY),
				raidFreeJoin = gift.raidFreeJoinCount,
				premiumGrow = gift.premiumUpgradeCount,
				freeShield = gift.freeShieldCount,
				freeAutoCombat = gift.autoCombatCount,
				freeHoleSameMonster = gift.holeFreeSameMonsterCount - FreeUsed(account, VIP_GIFT_TYPE.VIP_GIFT_TOWER_FREE_RECOMBAT),
				freeHoleRetry = gift.holeFreeRetryCount,
				freeHoleJoin = gift.holeFreeJoinCount,
			};
		}

		List<Mail> MailOf(Account account)
		{
			if (account.mail == null)
				account.mail = Copy(data.mailbox);
			return account.mail;
		}

		List<GatcharResult> TakeMail(Call c, int num)
		{
			Mail mail = MailOf(c.Player).Find(m => m.mailboxNum == num);
			if (mail == null)
				throw new ApiError(4701, "NO_MAIL");
			var result = new GatcharResult();
			if (mail.productType == PostboxItemType.BAIT_PRODUCT)
			{
				result.resultBait = AddBait(c, data.baitShop.Find(l => l.baitNum == mail.baitNum), mail.baitCount);
				result.resultBaitAmount = mail.baitCount;
			}
			else
			{
				MoneyType money = (MoneyType)System.Enum.Parse(typeof(MoneyType), mail.productType.ToString());
				AddMoney(c.Player.player, money, mail.moneyAmount);
				result.resultMoneyType = money.ToString();
				result.resultMoneyAmount = mail.moneyAmount;
			}
			c.Player.mail.Remove(mail);
			return new List<GatcharResult> { result };
		}

		/// <summary>The account's tier: the highest whose start its points reach, and the next tier's start.</summary>
		VIPInfo Vip(Account account)
		{
			VIPInfo info = Copy(data.vipInfo);
			info.vipPoint = account.vipPoint ?? data.vipInfo.vipPoint;
			info.vipLevel = 0;
			info.nextPoint = 0;
			foreach (VipGift gift in info.vipGift)
			{
				if (gift.vipPoint <= info.vipPoint)
					info.vipLevel = System.Math.Max(info.vipLevel, gift.vipLevel);
				else if (info.nextPoint == 0 || gift.vipPoint < info.nextPoint)
					info.nextPoint = gift.vipPoint;
			}
			return info;
		}
	}
}
