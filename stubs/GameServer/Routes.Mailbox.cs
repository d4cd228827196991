// Stand-in for the game's server: the post box and the player's VIP tier. Each account's post box
// starts with data.json's items; claiming one adds it to the player and removes it. The VIP tier
// follows the account's VIP points through data.json's tiers (each gift's vipPoint is where its
// tier starts).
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
	}

	public partial class World
	{
		void AddMailboxRoutes()
		{
			routes["/api/mailbox/list"] = c => new MailboxList { totalCount = MailOf(c.Player).Count, mailboxList = new List<MailboxItem>(MailOf(c.Player)) };
			routes["/api/mailbox/update"] = c => TakeMail(c, c.Int("mailboxNum"));
			routes["/api/player/vipinfo"] = c => Vip(c.Player);
			routes["/api/player/vipdaily"] = c =>
			{
				VIPDaily daily = Copy(data.vipDaily);
				daily.vipLevel = Vip(c.Player).vipLevel;
				return daily;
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
