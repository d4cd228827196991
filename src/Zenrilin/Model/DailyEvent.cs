/*
 * Describes one daily event and derives display data from its DailyEventType: whether it is still
 * running, which scenes show it, and which sprite it uses. The time check converts the stored end
 * timestamp through FunctionUtil, and the scene check compares names against Unity's currently
 * loaded level.
 */
using System;
using Zenrilin.Util;
using UnityEngine;

namespace Zenrilin.Model
{
	public class DailyEvent
	{
		/// <summary>
		/// A daily event kind, also named DailyEventType and EventType; the grow event is also
		/// named MONSTER_GROW_XP_BONUS.
		/// </summary>
		public enum EventType
		{
			COMBAT_XP,
			GROW,
			EVENT_STAGE,
			TUNE_YARD,
			ESSENCE_YARD,
			GATCHAR_POINT_YARD,
			/// <summary>
			/// Shares GROW's underlying value, so the two names compare equal.
			/// </summary>
			MONSTER_GROW_XP_BONUS = GROW
		}

		/// <summary>
		/// 게임일 1~30
		/// </summary>
		public short day;
		
		/// <summary>
		/// 일일 이벤트 시작시간
		/// </summary>
		public long eventBeginDtm;
		
		/// <summary>
		/// 일일 이벤트 종료시간
		/// </summary>
		public long eventEndDtm;
		
		/// <summary>
		/// 일일 이벤트 타입
		/// </summary>
		public DailyEventType eventType;
		
		/// <summary>
		/// Only eventEndDtm is used; eventBeginDtm plays no part, and the comparison is against
		/// local DateTime.Now.
		/// </summary>
		public bool isInTime {
			get {
				DateTime eventEnd = FunctionUtil.JavaTimeStampToDateTime(eventEndDtm);
				return System.DateTime.Now < eventEnd;
			}
		}
		public string[] eventScene {
			get {
				switch (eventType)
				{
				case DailyEventType.GROW:
					return new string[] {"grow"};
				case DailyEventType.COMBAT_XP:
					return new string[] {"theme", "stage", "ingame"};
				case DailyEventType.TUNE_YARD:
				case DailyEventType.ESSENCE_YARD:
				case DailyEventType.GATCHAR_POINT_YARD:
					return new string[] {"yard"};
				case DailyEventType.EVENT_STAGE:
					return new string[] {"theme", "stage", "ingame"};
				default:
					return null;
				}
			}
		}
		/// <summary>
		/// For example, a COMBAT_XP event while level "stage" is loaded gives true; unlisted types
		/// give null scenes and so false.
		/// </summary>
		public bool inEventScene {
			get {
				string[] scenes = eventScene;
				if (scenes == null) {
					return false;
				}
				foreach(var str in scenes) {
					if (Application.loadedLevelName == str) {
						return true;
					}
				}
				return false;
			}
		}		
		/// <summary>
		/// Unlisted event types get a null sprite name.
		/// </summary>
		public string spriteName {
			get {
				switch (eventType)
				{
				case DailyEventType.GROW:
					return "event_01";
				case DailyEventType.COMBAT_XP:
					return "event_02";
				case DailyEventType.TUNE_YARD:
					return "event_03";
				case DailyEventType.ESSENCE_YARD:
					return "event_04";
				case DailyEventType.GATCHAR_POINT_YARD:
					return "event_05";
				case DailyEventType.EVENT_STAGE:
					return "event_06";
				default:
					return null;
				}
			}
		}
	}
}
