// Stand-in for the game's server: the state it answers from. Accounts by member number, their
// sessions, and each account's player and inventory, started from data.json (a new character's
// money, monsters, baits and gems, and the fixed tables the screens list). What a request says
// is taken into that state and given back; no odds, rewards or combat are worked out.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Zenrilin.Model;
using Zenrilin.Support;

namespace GameServer
{
	public partial class Account
	{
		public string memberNum;
		public string sid;
		public bool agreed;
		public Player player;
		public Inventory inventory;
		public string pushKey;
		public int rewardDay;				// days of the daily reward taken
		public string rewardDate;			// the date it was last taken (yyyy-MM-dd)
		public bool damageTutorialShown;
		public string luckyDate;			// the date the lucky bags were last handed out
		public HashSet<string> cleared = new HashSet<string>();	// stages won, by "theme-stage"
		public HashSet<int> themesEntered = new HashSet<int>();	// themes whose stage list was asked for
		public bool tierUpComplete;			// told by the next home answer
		public HashSet<int> noticesSeen = new HashSet<int>();
		public int essencePlays;			// scored essence runs on essenceDate
		public string essenceDate;
		public long essencePlayNum;
	}

	/// <summary>data.json: a new character and the tables the screens list.</summary>
	public partial class Data
	{
		public TermAndCondition terms;
		public Player player;
		public List<Monster> monsters;
		public List<Bait> baits;
		public List<Gem> gems;
		public List<PlayerDailyRewardInfo> dailyRewards;
		public VIPInfo vipInfo;
		public List<ImagePopupNotice> popupNotices;
		public List<Theme> themes;
		public List<Stage> stages;
		public Dictionary<string, List<Enemy>> enemies;		// by "theme-stage"
		public List<Enemy> essenceEnemies;					// the essence dungeon's ten levels
		public List<PlayerTier> playerTiers;				// the player's tiers after the first
		public List<Notice> notices;
	}

	/// <summary>A player's tier: the level it needs and its price.</summary>
	public class PlayerTier
	{
		public int tier;
		public int level;
		public MoneyType moneyType;
		public int price;
	}

	public partial class World
	{
		/// <summary>The salt of the login checksum, as the client's LoginManager adds it.</summary>
		const string ChecksumPrefix = "LOGIN_CHECKSUM_SALT_PLACEHOLDER";

		readonly Server server;
		readonly string dataText;
		public readonly Data data;
		readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>();
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
		readonly string mn = Guid.NewGuid().ToString("N").Substring(0, 8);
		int nextNum = 1;
		long nextMonsterNum = 1000;
		readonly HashSet<string> agreedDevices = new HashSet<string>();	// terms agreed before a sign-in

		public World(Server server, string dataFile)
		{
			this.server = server;
			dataText = File.ReadAllText(dataFile);
			data = JsonParser.Parse<Data>(dataText);
			AddLoginRoutes();
			AddHomeRoutes();
			AddStageRoutes();
			AddEssenceRoutes();
			AddRaidRoutes();
			AddRallyRoutes();
			AddGachaRoutes();
			AddBaitShopRoutes();
			AddMonsterRoutes();
			AddCollectionRoutes();
			AddInventoryRoutes();
			AddMissionRoutes();
			AddMailboxRoutes();
			AddShopRoutes();
			AddSettingsRoutes();
			AddYardRoutes();
			AddFriendRoutes();
			AddGemRoutes();
		}

		/// <summary>A fresh copy of a part of data.json, so accounts never share objects.</summary>
		T Copy<T>(T value)
		{
			return JsonParser.Parse<T>(Server.Json(value));
		}

		/// <summary>The body of the last request to each path, as posted.</summary>
		public readonly Dictionary<string, string> lastBodies = new Dictionary<string, string>();

		/// <summary>The player held for a member (the phone's account name), or null.</summary>
		public Player PlayerOf(string memberNum)
		{
			lock (this)
			{
				Account a;
				return accounts.TryGetValue(memberNum, out a) ? a.player : null;
			}
		}

		public Account Session(string sid)
		{
			if (string.IsNullOrEmpty(sid))
				return null;
			foreach (Account a in accounts.Values)
				if (a.sid == sid) return a;
			return null;
		}

		public object Answer(Call call)
		{
			Func<Call, object> route;
			if (!routes.TryGetValue(call.path.TrimEnd('/'), out route))
			{
				Console.Error.WriteLine("GameServer: no answer for " + call.path);
				throw new ApiError(9999, "UNKNOWN_API");
			}
			return route(call);
		}

		/// <summary>The Player header: the nickname goes Base64 of its UTF-8, as the client decodes it.</summary>
		public Player PlayerHeader(Account account)
		{
			Player p = Copy(account.player);
			p.nickname = Convert.ToBase64String(Encoding.UTF8.GetBytes(account.player.nickname ?? ""));
			p.ownedMonsterCount = account.inventory.monsters.Count;
			p.playerRallyHistory = RallyOf(account);
			PlayerTier next = NextTier(account);
			p.tierUpEnable = next != null && account.player.level >= next.level;
			return p;
		}

		/// <summary>A blank 1 x 1 PNG: the art the download jobs fetch is not the stand-in's to have.</summary>
		static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>
		/// The files the download jobs fetch: a card image (normal and awakened) for each monster
		/// number up to 150, as the loading screen shows monsters the data doesn't hold. The blank
		/// image is padded past the 90 KB below which the card cache takes a file as broken. And
		/// the resource pack of the download sample: a zip of the large cards of monster 1.
		/// </summary>
		public void WriteFiles(string dir)
		{
			Directory.CreateDirectory(dir);
			byte[] card = new byte[BlankPng.Length + 96 * 1024];
			BlankPng.CopyTo(card, 0);
			for (int num = 1; num <= 150; num++)
			{
				File.WriteAllBytes(Path.Combine(dir, "L_" + num + "A.png"), card);
				File.WriteAllBytes(Path.Combine(dir, "L_" + num + "B.png"), card);
			}
			string pack = Path.Combine(dir, "2000.monster.large.1.android.pack.zip");
			File.Delete(pack);
			using (ZipArchive zip = ZipFile.Open(pack, ZipArchiveMode.Create))
				foreach (string name in new[] { "L_1A.png", "L_1B.png" })
					zip.CreateEntryFromFile(Path.Combine(dir, name), "monster/large/" + name);
		}

		static string Sha1(string text)
		{
			using (SHA1 sha = SHA1.Create())
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
		}

		// ---- signing in ----

		void AddLoginRoutes()
		{
			routes["/api/req/mn"] = c => mn;
			routes["/api/req/qqaccount"] = c =>
			{
				var token = c.Body<ApiRequestFactory.QQAuthTokenData>();
				return token != null && !string.IsNullOrEmpty(token.userId) && !string.IsNullOrEmpty(token.sign);
			};
			routes["/api/term"] = c => data.terms;
			routes["/api/term/agree"] = c =>
			{
				if (c.account != null) c.account.agreed = true;
				else agreedDevices.Add(c.device ?? (c.device = Guid.NewGuid().ToString("N")));
				return true;
			};
			routes["/api/user/login"] = Login;
			routes["/api/user/check/sid"] = c => c.account != null;
			routes["/api/player/check/nickname"] = c => NicknameFree(c.Arg("nickname"), c.account);
			routes["/api/player/create"] = CreatePlayer;
			routes["/api/push/register"] = c => { if (c.account != null) c.account.pushKey = c.body; return true; };
			routes["/api/push/unregister"] = c => { if (c.account != null) c.account.pushKey = null; return true; };
			routes["/api/user/logout"] = c => { if (c.account != null) c.account.sid = null; return true; };
			routes["/api/player/update/tutorial"] = c =>
			{
				c.Player.player.tutorialStatus = (TutorialStatus)Enum.Parse(typeof(TutorialStatus), c.Arg("tutorial"));
				return true;
			};
		}

		/// <summary>
		/// A platform or guest sign-in makes the account the first time; a saved session (AUTO_*)
		/// signs in the account it belongs to. The checksum must be the one LoginManager makes
		/// with the MN this server handed out.
		/// </summary>
		object Login(Call c)
		{
			LoginForm form = c.Body<LoginForm>();
			if (form.checkSum != Sha1(string.Format("{0}|{1}|{2}{3}", ChecksumPrefix, form.memberNum, form.loginType, mn)))
				throw new ApiError(2001, "INVALID_LOGIN_CHECK_SUM");

			Account account;
			accounts.TryGetValue(form.memberNum ?? "", out account);
			if (form.loginType.StartsWith("AUTO_"))
			{
				// The saved session names the account; a member number, when sent, must match it.
				account = Session(form.otp);
				if (account == null || !string.IsNullOrEmpty(form.memberNum) && form.memberNum != account.memberNum)
					throw new ApiError(2007, "NO_SESSION");
			}
			else if (account == null)
			{
				string num = string.IsNullOrEmpty(form.memberNum) ? "guest" + nextNum++ : form.memberNum;
				account = new Account { memberNum = num, agreed = c.device != null && agreedDevices.Remove(c.device) };
				accounts[num] = account;
			}

			account.sid = Guid.NewGuid().ToString("N");
			c.account = account;
			return new LoginResult
			{
				memberNum = account.memberNum,
				sid = account.sid,
				status = !account.agreed ? UserStatus.NEED_TERM_AGREEMENT : account.player == null ? UserStatus.NOT_CREATE_PLAYER : UserStatus.NORMAL,
				serverList = new List<ServerInformation>
				{
					new ServerInformation { num = 1, host = server.Host, name = "127.0.0.1", createDtm = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				},
			};
		}

		bool NicknameFree(string nick, Account self)
		{
			if (string.IsNullOrWhiteSpace(nick))
				throw new ApiError(2500, "BAD_NAME");
			foreach (Account a in accounts.Values)
				if (a != self && a.player != null && string.Equals(a.player.nickname, nick.Trim(), StringComparison.OrdinalIgnoreCase))
					return false;
			return true;
		}

		/// <summary>The new character: data.json's player, monsters, baits and gems under the chosen name.</summary>
		object CreatePlayer(Call c)
		{
			Account account = c.account;
			if (account == null)
				throw new ApiError(2007, "NO_SESSION");
			string nick = c.Arg("nickname").Trim();
			if (!NicknameFree(nick, account))
				throw new ApiError(2502, "DUPLICATE_NAME");
			string recommender = c.Arg("recommender");
			if (!string.IsNullOrEmpty(recommender) && NicknameFree(recommender, null))
				throw new ApiError(2503, "NO_RECOMMENDER");
			foreach (Account a in accounts.Values)
				if (!string.IsNullOrEmpty(recommender) && a.player != null && string.Equals(a.player.nickname, recommender.Trim(), StringComparison.OrdinalIgnoreCase))
					account.recommender = a.player.playerNum;

			Player player = Copy(data.player);
			player.playerNum = nextNum++;
			player.nickname = nick;
			account.player = player;
			account.inventory = new Inventory
			{
				playerNum = player.playerNum,
				monsters = Copy(data.monsters).ConvertAll(Priced),
				baits = Copy(data.baits),
				playerGems = Copy(data.gems),
			};
			account.inventory.gemUsedSlot = account.inventory.playerGems.Count;
			return true;
		}
	}
}
