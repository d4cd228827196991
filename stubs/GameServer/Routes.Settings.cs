// Stand-in for the game's server: the settings screen's answers (push flags, coupons, the
// recommender, the account switch, the inquiry form) and reincarnation. Coupons are data.json's,
// one use each an account; an inquiry is kept, as sent, with the others.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public class Coupon
	{
		public string code;
		public int nep;
	}

	public class SettingsData
	{
		public string appVersion;
		public string[] iapProductTypes;
		public string[] questionTypes;
		public List<Coupon> coupons;
		public List<int> reviveCost;
		public string password;				// a new account's, until changed
		public string noAccountMessage;		// a password to issue for an id no account has
	}

	public partial class Data
	{
		public SettingsData settings;
	}

	public partial class Account
	{
		public PushSettingUpdateData push = new PushSettingUpdateData { tuneYardPush = true, essenceYardPush = true, gatcharPointYardPush = true, baitYardPush = true };
		public HashSet<string> coupons = new HashSet<string>();
		public bool recommended;
		public string password;
	}

	public partial class World
	{
		const int ReviveLevel = 50;			// the game offers reincarnation from this level (MainPanel)
		const int LastReincarnation = 5;	// its banners name five (REINCARNATION_END1 to 5)
		public readonly List<CustomerRequestData> questions = new List<CustomerRequestData>();

		void AddSettingsRoutes()
		{
			routes["/api/setting/main"] = c => new ConfigurationResult
			{
				playerNum = c.Player.player.playerNum,
				tuneYardPush = c.Player.push.tuneYardPush,
				essenceYardPush = c.Player.push.essenceYardPush,
				gatcharPointYardPush = c.Player.push.gatcharPointYardPush,
				baitYardPush = c.Player.push.baitYardPush,
				appVersion = data.settings.appVersion,
				iapProductTypes = data.settings.iapProductTypes,
				questionTypes = data.settings.questionTypes,
				addRecommend = !c.Player.recommended,
				coupang = true,
			};
			routes["/api/setting/update"] = c => { c.Player.push = c.Body<PushSettingUpdateData>(); return true; };
			routes["/api/setting/question"] = c => { lock (questions) questions.Add(c.Body<CustomerRequestData>()); return true; };
			routes["/api/coupon/reward"] = c =>
			{
				Coupon coupon = data.settings.coupons.Find(x => x.code == c.Arg("coupon"));
				if (coupon == null)
					throw new ApiError(3001, "NOT_FOUND_COUPON");
				if (!c.Player.coupons.Add(coupon.code))
					throw new ApiError(3003, "ALREADY_REWARDED_COUPON");
				AddMoney(c.Player.player, MoneyType.NEP, coupon.nep);
				return "COUPON_REWARD";
			};
			routes["/api/user/change/password"] = c =>
			{
				ChangePasswordData form = c.Body<ChangePasswordData>();
				Account a = c.Player;
				if (form.passwd != (a.password ?? data.settings.password))
					throw new ApiError(2601, "WRONG_PASSWORD");
				if (string.IsNullOrEmpty(form.newPasswd))
					throw new ApiError(2602, "EMPTY_PASSWORD");
				a.password = form.newPasswd;
				return "CHANGE_PASSWORD_COMPLETE";
			};
			// A temporary password for the account that signs in with that id.
			routes["/api/user/issue/temporary/password"] = c =>
			{
				Account a;
				if (!accounts.TryGetValue(c.Arg("id") ?? "", out a))
					throw new ApiError(750, data.settings.noAccountMessage);
				a.password = new System.Random().Next(100000, 1000000).ToString();
				return true;
			};
			routes["/api/player/recommender/add"] = c =>
			{
				if (c.Player.recommended)
					throw new ApiError(9002, "ALREADY_RECOMMENDED");
				Account other = null;
				foreach (Account a in accounts.Values)
					if (a != c.Player && a.player != null && string.Equals(a.player.nickname, c.Arg("recommender"), System.StringComparison.OrdinalIgnoreCase))
						other = a;
				if (other == null)
					throw new ApiError(2503, "NO_USER");
				c.Player.recommended = true;
				c.Player.recommender = other.player.playerNum;
				return true;
			};
			routes["/api/user/change"] = c =>
			{
				SwitchForm form = c.Body<SwitchForm>();
				Account account = c.Player;
				accounts.Remove(account.memberNum);
				account.memberNum = form.naverMemberNum;
				accounts[account.memberNum] = account;
				return true;
			};
			routes["/api/player/revive"] = c =>
			{
				Player player = c.Player.player;
				if (player.level < ReviveLevel)
					throw new ApiError(5101, "NOT_ENOUGH_LEVEL");
				if (player.reviveCount >= LastReincarnation)
					throw new ApiError(5102, "NO_MORE_REINCARNATION");
				AddMoney(player, MoneyType.NEP, data.settings.reviveCost[player.reviveCount]);
				player.reviveCount++;
				player.level = 1;
				player.levelXp = 0;
				player.levelupRemainXp = player.level * 100;	// level 1's need, by AddXp's rule
				player.levelupProgressRate = 0;
				return true;
			};
		}
	}
}
