/*
 * Friend list, friend request and friend search response models. FriendsList carries each count
 * beside its list, so a count need not match the length of its list. FriendSearch decodes its
 * nickname when the nickname is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenrilin.Model;

namespace Zenrilin.Model
{
    public class FriendsList
    {
        public int friendsCount;
        public int pendingCount;
        public int requestCount;
        public int deleteCount;
        public List<Friends> friendsList;
        public List<Friends> pendingList;
        public List<Friends> requestList;
        public List<Friends> deleteList;
        public List<int> recommenderLevelList;
        public int recommendCount;
        public long friendDeleteDtm;
    }

    public class Friends
    {
        public int playerNum;
        public int requestNum;
        public int pend;

        public long leftTime;

        public string nickname;
        public long createDtm;
        public long updateDtm;
        public bool recommend;
        public int reviveCount;
        public FriendStatus status;
    }

    public class FriendRecommends
    {
        public int playerNum;
        public string nickname;

        public long updateDtm;
        public bool recommend;
        public int reviveCount;
        public FriendSearchType searchType;
    }

    public class FriendSearch
    {
        public int friendNum;
        private string _nickname;
        public int stageNum;
        public int themeNum;
        public int playCount;
        public int clearCount;
        public bool recommend;
        public List<Monster> deckInfo;

        public int baseHP;
        public int baseAttackPower;
        public int raidDamage;
        public int raidCount;
        public int maxDeckCost;

        public int level;
        public int reviveCount;

        /// <summary>
        /// The setter treats the incoming value as Base64 of UTF-8 text and stores the decoded
        /// string, so assigning the getter's output back would decode it a second time. A null
        /// value throws ArgumentNullException and non-Base64 text throws FormatException.
        /// </summary>
        public string nickname
        {
            get { return _nickname; }
            set { _nickname = Encoding.UTF8.GetString(Convert.FromBase64String(value)); }
        }
    }
}
