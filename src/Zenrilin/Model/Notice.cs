/*
 * Notice item and notice list response models. The two counts arrive separately from the notices
 * list, so neither is derived from it.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{	
	public class Notice
	{
		public int num;
		public string title;
		public string content;
		public NoticeType type;
		public StructWrapper<NoticeUrlType> urlType;
		public string url;
		public long createDtm;
		public bool confirmed;
	}
	
	public class NoticeResult
	{
		public List<Notice> notices;
        public int checkNoticeCount;	// 공지사항 미확인 개수
		public int totalNoticeCount;
	}
}
