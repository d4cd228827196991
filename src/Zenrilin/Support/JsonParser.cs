/*
 * Turns JSON text, raw bytes or an HTTP Request's response into typed objects through LitJson. The
 * static JsonParser registers importers so that string fields map to enums by case-insensitive
 * name, and int fields widen to long or double or cast to GemSlotType. JsonParser<T> takes its
 * source from whichever constructor ran, sends and waits on a request if needed, then parses and
 * keeps the result, any exception and a progress value that can be polled.
 */
using System;
using System.IO;
using System.Text;
using HTTP;
using UnityEngine;
using LitJson;
using Zenrilin.Model;

namespace Zenrilin.Support
{
	public class JsonParser
	{
		/// <summary>
		/// Runs before the first use of any JsonParser static member, including the Parse calls
		/// made by JsonParser&lt;T&gt;, so the importers are registered before LitJson reads
		/// anything.
		/// </summary>
		static JsonParser()
		{
			JsonMapper.RegisterImporter<int, long>(       Int2Long);
			JsonMapper.RegisterImporter<string, MonsterRarity>(  StringToEnum<MonsterRarity>);
			JsonMapper.RegisterImporter<string, DeckType>(  StringToEnum<DeckType>);
			JsonMapper.RegisterImporter<string, MonsterType>(    StringToEnum<MonsterType>);
			JsonMapper.RegisterImporter<string, MoneyType>(      StringToEnum<MoneyType>);
			JsonMapper.RegisterImporter<string, MonsterGrade>(   StringToEnum<MonsterGrade>);
			JsonMapper.RegisterImporter<string, Phase>(          StringToEnum<Phase>);
			JsonMapper.RegisterImporter<string, CombatType>(     StringToEnum<CombatType>);
			JsonMapper.RegisterImporter<string, SkillGrade>(     StringToEnum<SkillGrade>);
			JsonMapper.RegisterImporter<string, BaitType>(       StringToEnum<BaitType>);
			JsonMapper.RegisterImporter<string, BaitProductState>(StringToEnum<BaitProductState>);
			JsonMapper.RegisterImporter<string, YardType>(       StringToEnum<YardType>);
			JsonMapper.RegisterImporter<string, StageQualifyType>(StringToEnum<StageQualifyType>);
			JsonMapper.RegisterImporter<string, UserStatus>(	 StringToEnum<UserStatus>);
			JsonMapper.RegisterImporter<string, YardType>(		 StringToEnum<YardType>); 
			JsonMapper.RegisterImporter<string, TutorialStatus>(StringToEnum<TutorialStatus>);
			JsonMapper.RegisterImporter<string, MissionStatus>(	 StringToEnum<MissionStatus>);
			JsonMapper.RegisterImporter<string, MissionType>(	 StringToEnum<MissionType>);
			JsonMapper.RegisterImporter<string, NoticeType>(     StringToEnum<NoticeType>);
	        // These three enums are delivered wrapped in StructWrapper<T>, built from the parsed
	        // value.
	        JsonMapper.RegisterImporter<string, StructWrapper<NoticeUrlType>>(StringToEnumWrapper<NoticeUrlType>);
			JsonMapper.RegisterImporter<string, StructWrapper<CombatDailyMissionType>>(StringToEnumWrapper<CombatDailyMissionType>);
			JsonMapper.RegisterImporter<string, StructWrapper<EventType>>(StringToEnumWrapper<EventType>);
			JsonMapper.RegisterImporter<string, BaitShowType>(StringToEnum<BaitShowType>);
			JsonMapper.RegisterImporter<string, MissionDisplyType>(	 StringToEnum<MissionDisplyType>);
			JsonMapper.RegisterImporter<string, RankType>(		 StringToEnum<RankType>);
			JsonMapper.RegisterImporter<string, PostboxType>(	 StringToEnum<PostboxType>);
			JsonMapper.RegisterImporter<string, PostboxItemType>(StringToEnum<PostboxItemType>);
			JsonMapper.RegisterImporter<string, DailyEventType>( StringToEnum<DailyEventType>); 
			JsonMapper.RegisterImporter<string, LoginType>(		 StringToEnum<LoginType>); 
			JsonMapper.RegisterImporter<string, UserType>(		 StringToEnum<UserType>); 
			JsonMapper.RegisterImporter<string, RaidStatus>(StringToEnum<RaidStatus>); 
			JsonMapper.RegisterImporter<string, RaidResultStatus>(StringToEnum<RaidResultStatus>); 

			JsonMapper.RegisterImporter<int, long>(       Int2Long2);
			JsonMapper.RegisterImporter<int, GemSlotType>(Int2GemSlotType);
			JsonMapper.RegisterImporter<int, double>(     Int2Double);
			JsonMapper.RegisterImporter<string, RallyKind>( StringToEnum<RallyKind>);
			JsonMapper.RegisterImporter<string, ChampionshipRewardType>(StringToEnum<ChampionshipRewardType>);
		}
		public static double Int2Double(int value)
		{
			return value;
		}
		/// <summary>
		/// Plain cast with no range check: an int such as 7 becomes (GemSlotType)7 even if no
		/// member has that value.
		/// </summary>
		public static GemSlotType Int2GemSlotType(int value)
		{
			return (GemSlotType)value;
		}
		public static long Int2Long2(int value)
		{
			return Convert.ToInt64(value);
		}
		public static long Int2Long(int value)
		{
			return value;
		}
		/// <summary>
		/// Enum.Parse with ignoreCase true resolves "Normal" and "NORMAL" to the same member; an
		/// unknown name throws ArgumentException, which JsonParser&lt;T&gt;.Parse catches and
		/// stores.
		/// </summary>
		public static T StringToEnum<T>(string value)
		{
			return (T)System.Enum.Parse(typeof(T), value, true);
		}
		public static StructWrapper<T> StringToEnumWrapper<T>(string value) where T : struct 
		{
			return new StructWrapper<T>((T)System.Enum.Parse(typeof(T), value, true));
		}
		public static T Parse<T>(string json)
		{
			return JsonMapper.ToObject<T>(json);
		}
		public static T Parse<T>(System.IO.TextReader json)
		{
			return JsonMapper.ToObject<T>(json);
		}
	}

	/// <summary>
	/// json을 파싱하는 제너릭 클래스.
	/// Request or Json을 Parsing.
	/// </summary>
	public class JsonParser<T> {
		
		/// <summary>
		/// Each constructor sets one of request, json and bytes; Parse checks json first, then
		/// bytes, then request.
		/// </summary>
		private Request request;
		private string json;
		private byte[] bytes;
		/// <summary>
		/// Volatile so that another thread polling Progress sees the values Parse writes while it
		/// waits.
		/// </summary>
		private volatile float progress;
		private T result;
		private Exception exception;
		
		public JsonParser(string json) {
			this.json = json;
		}

		public JsonParser(byte[] bytes) {
			this.bytes = bytes;
		}

		public JsonParser(Request request) {
			this.request = request;
		}
		
		/// <summary>
		/// Blocks until the data is read and parsed; request errors and parse errors are stored in
		/// Exception rather than propagated.
		/// </summary>
		public void Parse() {

			if (json == null)
			{
				if (bytes == null)
				{
					request.Send();
					// Busy-waits with no sleep, copying the request's progress into the shared
					// field on each pass.
					while (!request.isDone) {
						progress = request.Progress;
					}
				
					// Returns before progress is set to 1, so Progress keeps its last polled value
					// when the request failed.
					if (request.exception != null) {
						exception = request.exception;
						return;
					}
				}
				else
				{
					// The bytes constructor leaves request null, so the bytes are decoded as UTF-8
					// and parsed below through the string path.
					if(request == null)
						json = Encoding.UTF8.GetString(bytes);
				}
			}

			try {
				if (json != null) {
					result = JsonParser.Parse<T>(json);
				
				} else if (request != null) {
					// Reaching here means the request constructor was used; the response stream is
					// read as UTF-8 and the reader is disposed after parsing.
					using (TextReader reader = new StreamReader(request.response.Stream, Encoding.UTF8)) {
						result = JsonParser.Parse<T>(reader);
					}
				}
			} catch (Exception e) {
				exception = e;
			}
			
			// Reached after both a successful parse and a caught parse error.
			progress = 1f;
		}
		
		public float Progress {
			get { return progress; }
		}
		
		public Exception Exception {
			get { return exception; }
		}
		
		public T Result {
			get { return result; }
		}
	}

}
