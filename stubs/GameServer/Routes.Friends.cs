// Stand-in for the game's server: friends between its accounts. A request waits until the other
// account accepts it; friends are as many as the player's maxFriend; a friend gacha gift adds
// data.json's gacha points to the friend, once a day for each friend; a deleted friend stays in
// the delete list until deleted for good. A player who named this one as recommender earns it
// data.json's reward at each of its levels reached. Refusals carry data.json's messages.
using System.Collections.Generic;
using Zenrilin.Model;

namespace GameServer
{
	public class FriendData
	{
		public int giftPoints;
		public List<int> recommendLevels;
		public int recommendRewardNep;
		public Dictionary<string, string> messages;	// by refusal: noUser, self, already, full
	}

	public partial class Data
	{
		public FriendData friends;
	}

	public partial class Account
	{
		public HashSet<int> friends = new HashSet<int>();
		public HashSet<int> requestsTo = new HashSet<int>();		// asked, not yet accepted
		public HashSet<int> requestsFrom = new HashSet<int>();
		public HashSet<int> deletedFriends = new HashSet<int>();
		public Dictionary<int, string> giftDates = new Dictionary<int, string>();
		public int recommender;							// the player this one named (0: none)
		public HashSet<int> recommendRewarded = new HashSet<int>();
	}

	public partial class World
	{
		void AddFriendRoutes()
		{
			routes["/api/friends/list"] = c => FriendList(c.Player);
			routes["/api/friends/recommendlist"] = c =>
			{
				Account self = c.Player;
				var list = new List<FriendRecommends>();
				foreach (Account a in accounts.Values)
					if (a != self && a.player != null && !self.friends.Contains(a.player.playerNum) && !self.requestsTo.Contains(a.player.playerNum))
						list.Add(new FriendRecommends { playerNum = a.player.playerNum, nickname = a.player.nickname, reviveCount = a.player.reviveCount });
				return list;
			};
			routes["/api/friends/search"] = c =>
			{
				foreach (Account a in accounts.Values)
					if (a.player != null && string.Equals(a.player.nickname, c.Arg("friendNick"), System.StringComparison.OrdinalIgnoreCase))
						return PlayerInformation(a.player.playerNum);
				throw new ApiError(5002, data.friends.messages["noUser"]);
			};
			routes["/api/friends/add"] = c =>
			{
				Account self = c.Player, other = Friend(c);
				if (other == self)
					throw new ApiError(5003, data.friends.messages["self"]);
				if (self.friends.Contains(other.player.playerNum) || self.requestsTo.Contains(other.player.playerNum))
					throw new ApiError(5004, data.friends.messages["already"]);
				if (self.friends.Count >= self.player.maxFriend)
					throw new ApiError(5005, data.friends.messages["full"]);
				self.requestsTo.Add(other.player.playerNum);
				other.requestsFrom.Add(self.player.playerNum);
				return true;
			};
			routes["/api/friends/accept"] = c =>
			{
				Account self = c.Player, other = Friend(c);
				if (!self.requestsFrom.Remove(other.player.playerNum))
					throw new ApiError(5006, data.friends.messages["noUser"]);
				if (self.friends.Count >= self.player.maxFriend || other.friends.Count >= other.player.maxFriend)
					throw new ApiError(5005, data.friends.messages["full"]);
				other.requestsTo.Remove(self.player.playerNum);
				self.friends.Add(other.player.playerNum);
				other.friends.Add(self.player.playerNum);
				return true;
			};
			routes["/api/friends/delete"] = c =>
			{
				Account self = c.Player, other = Friend(c);
				if (!self.friends.Remove(other.player.playerNum))
					throw new ApiError(5006, data.friends.messages["noUser"]);
				other.friends.Remove(self.player.playerNum);
				self.deletedFriends.Add(other.player.playerNum);
				return true;
			};
			// For good: a deleted friend, a request received (refused) or sent (taken back).
			routes["/api/friends/deletereal"] = c =>
			{
				Account self = c.Player, other = Friend(c);
				self.deletedFriends.Remove(other.player.playerNum);
				if (self.requestsFrom.Remove(other.player.playerNum))
					other.requestsTo.Remove(self.player.playerNum);
				if (self.requestsTo.Remove(other.player.playerNum))
					other.requestsFrom.Remove(self.player.playerNum);
				return true;
			};
			routes["/api/friends/sendgatchar"] = c =>
			{
				Account self = c.Player, other = Friend(c);
				if (!self.friends.Contains(other.player.playerNum))
					throw new ApiError(5006, data.friends.messages["noUser"]);
				string sent;
				if (self.giftDates.TryGetValue(other.player.playerNum, out sent) && sent == Today)
					throw new ApiError(5007, data.friends.messages["gifted"]);
				self.giftDates[other.player.playerNum] = Today;
				AddMoney(other.player, MoneyType.GATCHAR_POINT, data.friends.giftPoints);
				return true;
			};
			routes["/api/friends/recom"] = c =>
			{
				Account self = c.Player;
				int level = c.Int("level");
				if (!RecommendLevels(self).Contains(level))
					throw new ApiError(5008, "NO_REWARD");
				self.recommendRewarded.Add(level);
				AddMoney(self.player, MoneyType.NEP, data.friends.recommendRewardNep);
				return true;
			};
		}

		/// <summary>The account of the player the request names.</summary>
		Account Friend(Call c)
		{
			foreach (Account a in accounts.Values)
				if (a.player != null && a.player.playerNum == c.Int("friendNum"))
					return a;
			throw new ApiError(5002, data.friends.messages["noUser"]);
		}

		List<Friends> Rows(IEnumerable<int> playerNums)
		{
			var rows = new List<Friends>();
			foreach (int num in playerNums)
				foreach (Account a in accounts.Values)
					if (a.player != null && a.player.playerNum == num)
						rows.Add(new Friends { playerNum = num, nickname = a.player.nickname, reviveCount = a.player.reviveCount });
			return rows;
		}

		/// <summary>The levels of data.json reached by a player who named this one as recommender, not yet rewarded.</summary>
		List<int> RecommendLevels(Account self)
		{
			var levels = new List<int>();
			foreach (Account a in accounts.Values)
				if (a.player != null && a.recommender == self.player.playerNum)
					foreach (int level in data.friends.recommendLevels)
						if (a.player.level >= level && !levels.Contains(level) && !self.recommendRewarded.Contains(level))
							levels.Add(level);
			return levels;
		}

		FriendsList FriendList(Account self)
		{
			int recommenders = 0;
			foreach (Account a in accounts.Values)
				if (a.player != null && a.recommender == self.player.playerNum)
					recommenders++;
			return new FriendsList
			{
				friendsList = Rows(self.friends),
				pendingList = Rows(self.requestsTo),
				requestList = Rows(self.requestsFrom),
				deleteList = Rows(self.deletedFriends),
				friendsCount = self.friends.Count,
				pendingCount = self.requestsTo.Count,
				requestCount = self.requestsFrom.Count,
				deleteCount = self.deletedFriends.Count,
				recommenderLevelList = RecommendLevels(self),
				recommendCount = recommenders,
			};
		}
	}
}
