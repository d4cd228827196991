/*
 * Mailbox response models. totalCount travels separately from mailboxList, so it need not equal
 * the list's length. Each item names its shop and product type through enums.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class MailboxList
	{
		public int totalCount;
		public List<MailboxItem> mailboxList;
	}
	
	public class MailboxItem
	{
		public int mailboxNum;
		public int day;		// 아이템 유지 기간 일
		public int hour;	// 아이템 유지 기간 시간
		public int moneyAmount;
		public int baitCount;
		public string name;
		public string description;
		public PostboxType shopType;
		public PostboxItemType productType;
	}
}
