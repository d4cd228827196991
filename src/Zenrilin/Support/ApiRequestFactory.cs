/*
 * Builds request descriptors for a server API that covers accounts, inventory, stages, shop,
 * friends, missions, raids and other features, and returns them to the caller without sending
 * anything. Each builder constructs and returns its own new ApiRequest, or, for the RetryStage
 * overload, the one built by the other RetryStage. A request carries its data in one of three
 * ways: an Args dictionary of named values; a POST with a postData string made by LitJson's
 * JsonMapper.ToJson from a model object; or a binary mode with a full URL for image downloads.
 * Some builders attach nothing beyond the path. No state is kept between calls, so the builders
 * have no required call order, and a choice such as practice mode must be passed again on every
 * call.
 */
using Zenrilin.Model;
using LitJson;
using System.Collections.Generic;

namespace Zenrilin.Support
{
    /// <summary>
    /// The class holds no instance state. Every builder is static and creates its own ApiRequest,
    /// so two calls never share a request object.
    /// </summary>
    public class ApiRequestFactory
    {
        /// <summary>
        /// This is the payload for QQAuthToken. JsonMapper.ToJson writes its three public fields
        /// into the POST body by name, so renaming a field changes the JSON key the server
        /// receives.
        /// </summary>
        public class QQAuthTokenData
        {
            public string username;
            public string userId;
            public string sign;
        }

        /// <summary>
        /// The constructor does nothing, and every member below is static, so an instance carries
        /// no data. Callers use the type name directly.
        /// </summary>
        public ApiRequestFactory()
        {
        }

        #region Information
        /// <summary>
        /// No arguments are attached. GetPlayerDailyRewawrd targets this same path and differs only
        /// by adding a "login" flag.
        /// </summary>
        public static ApiRequest GetHome()
        {
            return new ApiRequest
            {
                Path = "/api/home",
            };
        }

        /** 공지 배너 이미지 바이너리 요청 */
        public static ApiRequest GetBannerImage(string url)
        {
            // Binary mode sets a full URL and leaves Path unset. The url is appended to a fixed
            // image base by string.Format with no separator added, so it must begin with its own
            // slash: "/x.png" gives base + "/x.png", while "x.png" would run into the base's last
            // segment.
            return new ApiRequest
            {
                isBinaryMode = true,
                binaryUrl = string.Format("{0}{1}", "http://203.0.113.18/image", url)
            };
        }

        public static ApiRequest GetCustomBannerImage(string url)
        {
            // This uses the same binary form as GetBannerImage, but nothing is prefixed. The
            // caller supplies the complete address.
            return new ApiRequest
            {
                isBinaryMode = true,
                binaryUrl = url
            };
        }


        ///<summary>
        ///SID를 체크하여 접속가능한지를 확인한다
        ///</summary>
        public static ApiRequest CheckSID()
        {
            return new ApiRequest
            {
                Path = "/api/user/check/sid",
            };
        }
        #endregion

        #region Configuration
        public static ApiRequest MN()
        {
            return new ApiRequest
            {
                Path = "/api/req/mn"
            };            
        }

        public static ApiRequest GetConfiguration()
        {
            return new ApiRequest
            {
                Path = "/api/setting/main",
            };
        }
        #endregion

        #region Push
        public static ApiRequest RegistGCMKey(GCMRequestData data)
        {
            // This is the body-carrying pattern used throughout: Method is set to "POST" and the
            // model object is serialized by LitJson into postData, so the JSON keys are
            // GCMRequestData's public member names. Builders without these two assignments leave
            // Method at ApiRequest's own default.
            return new ApiRequest
            {
                Path = "/api/push/register",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }

        public static ApiRequest UnregistGCMKey()
        {
            // No key or device value is attached here. Only the path tells the server what to
            // remove.
            return new ApiRequest
            {
                Path = "/api/push/unregister",
            };
        }

        public static ApiRequest SetPushStatus(PushSettingUpdateData data)
        {
            // Push status is written through the general /api/setting/update path, not a /api/push
            // path. Only the serialized PushSettingUpdateData body marks it as a push change.
            return new ApiRequest
            {
                Path = "/api/setting/update",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }
        #endregion

        #region CustomerService
        public static ApiRequest SendCustomerRequest(CustomerRequestData data)
        {
            // Customer questions are also posted under /api/setting, as a serialized
            // CustomerRequestData body.
            return new ApiRequest
            {
                Path = "/api/setting/question",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }
        #endregion

        #region Inventory
        public static ApiRequest GetInventory()
        {
            return new ApiRequest
            {
                Path = "/api/inventory",
            };
        }

        /// <summary>
        /// This extension builder and the two below take no arguments, so the client chooses
        /// neither an amount nor a cost here.
        /// </summary>
        public static ApiRequest ExtendInventory()
        {
            return new ApiRequest
            {
                Path = "/api/inventory/extend",
            };
        }

        public static ApiRequest ExtendGemInventory()
        {
            return new ApiRequest
            {
                Path = "/api/inventory/gemextend",
            };
        }

        public static ApiRequest ExpandCombatDeck()
        {
            return new ApiRequest
            {
                Path = "/api/inventory/expandCombatDeck",
            };
        }
        #endregion

        #region Term
        public static ApiRequest GetTerm()
        {
            return new ApiRequest()
            {
                Path = "/api/term",
            };
        }

        public static ApiRequest AgreeTerm()
        {
            return new ApiRequest()
            {
                Path = "/api/term/agree",
            };
        }
        #endregion

        /// <summary>
        /// Both values are wrapped in a ChangePasswordData whose fields passwd and newPasswd become
        /// the JSON keys. Neither string is checked, so null or empty values are serialized as they
        /// are.
        /// </summary>
        public static ApiRequest ChangePassword(string password, string newPassword)
        {
            return new ApiRequest
            {
                Path = "/api/user/change/password",
                Method = "POST",
                postData = JsonMapper.ToJson(new ChangePasswordData
                {
                    passwd = password,
                    newPasswd = newPassword,
                })
            };
        }

        public static ApiRequest ResetPassword(string id)
        {
            // Unlike ChangePassword, this sends the account id as an Args entry rather than a JSON
            // body.
            return new ApiRequest
            {
                Path = "/api/user/issue/temporary/password",
                Args = new Dictionary<string, object>
                {
                    { "id", id },
                }
            };
        }

        public static ApiRequest UpdateCombatDeck(UpdateCombatDeckData data)
        {
            // The deck is posted as serialized UpdateCombatDeckData. UpdateYardDeck uses the same
            // pattern for the yard deck.
            return new ApiRequest
            {
                Path = "/api/inventory/updateCombatDeck",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }

        public static ApiRequest SellBait(int baitNum, int amount)
        {
            // Args maps key strings to values, and those keys ("baitNum", "amount") are the names
            // the server sees, so they must not follow renames of the C# parameters. Neither
            // number is range-checked, so zero or negative amounts pass through.
            return new ApiRequest
            {
                Path = "/api/inventory/sell/bait",
                Args = new Dictionary<string, object>
                {
                    { "baitNum", baitNum },
                    { "amount", amount },
                }
            };
        }

        public static ApiRequest SellMonster(long[] playerMonsterNums)
        {
            // The whole array is stored as one Args value under "playerMonsterNums"; how an array
            // is encoded on the wire is left to ApiRequest. A null or empty array is not rejected
            // here.
            return new ApiRequest
            {
                Path = "/api/inventory/sell",
                Args = new Dictionary<string, object>
                {
                    { "playerMonsterNums", playerMonsterNums }
                }
            };
        }

        public static ApiRequest SellGem(long[] playerGemNums)
        {
            // This is the gem counterpart of SellMonster, using the key "playerGemNums" and the
            // /sellgem path.
            return new ApiRequest
            {
                Path = "/api/inventory/sellgem",
                Args = new Dictionary<string, object>
                {
                    { "playerGemNums", playerGemNums }
                }
            };
        }

        public static ApiRequest GrowMonster(long targetPlayerMonsterNum, long[] sourcePlayerMonsterNums)
        {
            // Target and sources go in separate entries. Nothing here checks that the target is
            // absent from the sources or that the sources are non-empty.
            return new ApiRequest
            {
                Path = "/api/inventory/grow",
                Args = new Dictionary<string, object>{
                    { "targetPlayerMonsterNum", targetPlayerMonsterNum },
                    { "sourcePlayerMonsterNums", sourcePlayerMonsterNums }
                },
            };
        }

        public static ApiRequest UpgradeMonster(bool premiumUpgrade, long targetPlayerMonsterNum, long[] sourcePlayerMonsterNums, int vip)
        {
            // vip is forwarded only for premium upgrades. With premiumUpgrade false and vip 3 the
            // request carries vip 0; with premiumUpgrade true and vip 3 it carries 3. All four
            // keys are always present.
            return new ApiRequest
            {
                Path = "/api/inventory/upgrade",
                Args = new Dictionary<string, object>{
                    { "premiumUpgrade", premiumUpgrade },
                    { "targetPlayerMonsterNum", targetPlayerMonsterNum },
                    { "sourcePlayerMonsterNums", sourcePlayerMonsterNums },
                    { "vip", premiumUpgrade ? vip : 0 }
                },
            };
        }

        public static ApiRequest UpgradeGem(bool premiumUpgrade, long targetPlayerGemNum, long[] sourcePlayerGemNums)
        {
            // This is the gem counterpart of UpgradeMonster, but it has no vip entry at all.
            // premiumUpgrade is the only premium-related value sent.
            return new ApiRequest
            {
                Path = "/api/inventory/gemup",
                Args = new Dictionary<string, object>{
                    { "premiumUpgrade", premiumUpgrade },
                    { "targetPlayerGemNum", targetPlayerGemNum },
                    { "sourcePlayerGemNums", sourcePlayerGemNums }
                },
            };
        }

        public static ApiRequest MixMonster(long[] playerMonsterNums)
        {
            // It uses the same "playerMonsterNums" key as SellMonster, CardLock and CardUnlock;
            // only the path tells the server which action is meant.
            return new ApiRequest
            {
                Path = "/api/inventory/mix",
                Args = new Dictionary<string, object>
                {
                    { "playerMonsterNums", playerMonsterNums }
                }
            };
        }

        #region StageResultScore
        public static ApiRequest GetThemeList()
        {
            return new ApiRequest
            {
                Path = "/api/field/theme/list"
            };
        }
        
        public static ApiRequest GetStageList(int themeNum)
        {
            // themeNum alone selects the list. GetStage adds stageNum and a difficulty flag.
            return new ApiRequest
            {
                Path = "/api/field/stage/list",
                Args = new Dictionary<string, object>()
                {
                    { "themeNum", themeNum },
                }
            };
        }

        public static ApiRequest GetStage(int themeNum, int stageNum, bool hard)
        {
            // themeNum and stageNum together identify a stage, the same key pair used by
            // GetYardBaits, GetBaitShopList and GetCollectionList. "hard" is always sent,
            // including when false.
            return new ApiRequest
            {
                Path = "/api/field/stage",
                Args = new Dictionary<string, object>()
                {
                    { "themeNum", themeNum },
                    { "stageNum", stageNum },
                    { "hard", hard }
                }
            };
        }
        #endregion
        
        public static ApiRequest GetInventoryFee()
        {
            return new ApiRequest
            {
                Path = "/api/inventory/fee"
            };  
        }
        
        #region Yard
        public static ApiRequest GetYardMain()
        {
            return new ApiRequest
            {
                Path = "/api/yard/main"
            };  
        }
        public static ApiRequest YardTierUp()
        {
            // This path sits under /api/player rather than /api/yard, next to TierUp's
            // /api/player/tierup.
            return new ApiRequest
            {
                Path = "/api/player/yard/tierup",
            };
        }
        
        public static ApiRequest GatherYard(YardType yardType)
        {
            // The enum value itself goes into Args. GetFeedList converts its enum with ToString,
            // so the two builders hand enums to ApiRequest in different forms.
            return new ApiRequest
            {
                Path = "/api/yard/gather",
                Args = new Dictionary<string, object>()
                {
                    { "yardType", yardType }
                }
            }; 
        }

        public static ApiRequest YardGacha(bool free)
        {
            // The boolean is sent even when false. The path's "gatchar" spelling matches the gacha
            // endpoints below and is part of the server address.
            return new ApiRequest
            {
                Path = "/api/yard/gatchar",
                Args = new Dictionary<string, object>()
                {
                    { "free", free }
                }
            }; 
        }
        
        public static ApiRequest RewardCommentEvent()
        {
            return new ApiRequest
            {
                Path = "/api/player/comment/review"
            };
        }
        
        public static ApiRequest UpdateYardDeck(UpdateYardDeckData data)
        {
            // The deck is posted as serialized UpdateYardDeckData, mirroring UpdateCombatDeck.
            return new ApiRequest()
            {
                Path = "/api/yard/updateDeck",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }

        public static ApiRequest GetYardBaits(int themeNum, int stageNum)
        {
            // This uses the same theme and stage key pair as GetStage.
            return new ApiRequest
            {
                Path = "/api/yard/baits",
                Args = new Dictionary<string, object>
                {
                    { "themeNum", themeNum },
                    { "stageNum", stageNum },
                }
            };
        }

        public static ApiRequest CancelBait()
        {
            // No bait identifier is sent; the server decides what to cancel.
            return new ApiRequest
            {
                Path = "/api/yard/bait/cancel"
            };
        }
        #endregion


        #region Inventory Select
        public static ApiRequest UpdateInventory()
        {
            return new ApiRequest()
            {
                Path = "/api/inventory/update"
            };
        }
        #endregion

        #region ImagePopup
        public static ApiRequest GetImagePopupNotice()
        {
            return new ApiRequest()
            {
                Path = "/api/home/popup/notice"
            };
        }
        #endregion

        #region ShopRequestFactory
        public static ApiRequest GetShopInformation()
        {
            // The "apple" argument is always 0, and no caller-supplied value can change it.
            return new ApiRequest
            {
                Path = "/api/shop/main",
                Args = new Dictionary<string, object>
                {
                    { "apple", 0 },
                }
            };
        }

        public static ApiRequest ChargeNep(OZIAPData data)
        {
            // This posts a serialized OZIAPData to the path with the extra "oz" segment.
            // ChargeNepNew takes IAPInfo and posts to the path without that segment.
            return new ApiRequest()
            {
                Path = "/api/shop/charge/oz/nep",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }
        
        // AOS, iOS 공동으로 사용하는 Nep 충전 API
        public static ApiRequest ChargeNepNew(IAPInfo data)
        {
            // The body is whatever public members IAPInfo exposes, serialized by LitJson.
            return new ApiRequest()
            {
                Path = "/api/shop/charge/nep",
                Method = "POST",
                postData = JsonMapper.ToJson(data),
            };
        }

        public static ApiRequest ChargeTune(int productNum)
        {
            // Only the product number is sent; ChargeEssence below follows the same shape on its
            // own path.
            return new ApiRequest()
            {
                Path = "/api/shop/charge/tune",
                Args = new Dictionary<string, object>()
                {
                    { "productNum", productNum },
                },
            };
        }

        public static ApiRequest ChargeEssence(int productNum)
        {
            return new ApiRequest()
            {
                Path = "/api/shop/charge/essence",
                Args = new Dictionary<string, object>()
                {
                    { "productNum", productNum },
                },
            };
        }
        #endregion

        #region SecretBaitShop
        public static ApiRequest GetBaitShopList(int theme, int stage)
        {
            // The parameters are named theme and stage but are sent under the keys "themeNum" and
            // "stageNum", matching the other stage-scoped builders.
            return new ApiRequest
            {
                Path = "/api/shop/products/bait",
                Args = new Dictionary<string, object>()
                {
                    { "themeNum", theme },
                    { "stageNum", stage },
                }
            };
        }

        public static ApiRequest PurchaseBait(int productNum)
        {
            // The product number goes under "productNum", the same key PurchaseProducts uses on
            // the advice path.
            return new ApiRequest
            {
                Path = "/api/shop/purchase/bait",
                Args = new Dictionary<string, object>
                {
                    { "productNum", productNum },
                }
            };
        } 
        #endregion

        //. Essence dungeon ranking
        public static ApiRequest GetEssenceDungeonRanking(int page)
        {
            // The page number is passed as given. No lower bound is applied, so 0 or a negative
            // page is sent unchanged.
            return new ApiRequest
            {
                Path = "/api/field/essence/dungeon/ranking",
                Args = new Dictionary<string, object>()
                {
                    { "page", page },
                },
            };
        }

        public static ApiRequest GetEssenceDungeonFriendRanking()
        {
            // The friend ranking takes no page argument, unlike the general ranking above.
            return new ApiRequest
            {
                Path = "/api/field/essence/dungeon/friend/ranking"
            };
        }

        #region Post
        public static ApiRequest GetMailboxList()
        {
            return new ApiRequest
            {
                Path = "/api/mailbox/list",
            };
        }

        public static ApiRequest TakeMailBoxItem(int itemID)
        {
            // The parameter is called itemID, but it is sent under "mailboxNum", so callers must
            // pass the mailbox entry's number.
            return new ApiRequest
            {
                Path = "/api/mailbox/update",
                Args = new Dictionary<string, object>
                {
                    { "mailboxNum", itemID },
                }
            };
        }
        #endregion

        #region Friend
        public static ApiRequest GetFriendList()
        {
            return new ApiRequest()
            {
                Path = "/api/friends/list"
            };
        }

        public static ApiRequest RequestReward(int level)
        {
            // level is sent as an int under the /recom path.
            return new ApiRequest()
            {
                Path = "/api/friends/recom",
                Args = new Dictionary<string, object>()
                {
                    { "level", level }
                }
            };
        }

        public static ApiRequest FriendInfo(long friendNum)
        {
            // Friend identifiers are longs here and in the other friend builders, sent under
            // "friendNum".
            return new ApiRequest()
            {
                Path = "/api/friends/info",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }
        
        public static ApiRequest SearchFriend(string nickname)
        {
            // The nickname is sent under "friendNick" without trimming. Recommend, by contrast,
            // trims its nickname.
            return new ApiRequest()
            {
                Path = "/api/friends/search",
                Args = new Dictionary<string, object>()
                {
                    { "friendNick" , nickname }
                }
            };
        }
        
        public static ApiRequest DeleteFriendReal(long friendNum)
        {
            // This differs from DeleteFriend only in its path: /deletereal here, /delete there.
            return new ApiRequest()
            {
                Path = "/api/friends/deletereal",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }

        public static ApiRequest AcceptFriend(long friendNum)
        {
            // Accept, gacha-send, add and both delete builders share the single friendNum
            // argument, so a wrong path choice would not show up in the arguments.
            return new ApiRequest()
            {
                Path = "/api/friends/accept",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }
        
        public static ApiRequest SendFriendGacha(long friendNum)
        {
            return new ApiRequest()
            {
                Path = "/api/friends/sendgatchar",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }
        
        public static ApiRequest RequestFriend(long friendNum)
        {
            return new ApiRequest()
            {
                Path = "/api/friends/add",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }
        
        public static ApiRequest DeleteFriend(long friendNum)
        {
            return new ApiRequest()
            {
                Path = "/api/friends/delete",
                Args = new Dictionary<string, object>()
                {
                    { "friendNum", friendNum }
                }
            };
        }

        public static ApiRequest RecommendedFriends()
        {
            return new ApiRequest()
            {
                Path = "/api/friends/recommendlist"
            };
        }
        #endregion

        #region Feed
        public static ApiRequest GetFeedList(SceneType type)
        {
            // SceneType is converted with ToString, so the server receives the enum member's name
            // as text. Renaming a SceneType member changes what is sent.
            return new ApiRequest
            {
                Path = "/api/feed/list",
                Args = new Dictionary<string, object>
                {
                    { "scene", type.ToString() },
                }
            };
        }

        public static ApiRequest GetFeedMonsterInfo(int feedNum)
        {
            // feedNum is an int, while friend and mission numbers elsewhere are longs.
            return new ApiRequest
            {
                Path = "/api/feed/monster",
                Args = new Dictionary<string, object>
                {
                    { "feedNum", feedNum },
                }
            };
        }
        #endregion

        #region Daily Mission
        public static ApiRequest DailyMissionList()
        {
            return new ApiRequest()
            {
                Path = "/api/daily/mission/list"
            };
        }
        
        public static ApiRequest DailyMissionRefresh()
        {
            return new ApiRequest()
            {
                Path = "/api/daily/mission/refresh"
            };
        }
        
        public static ApiRequest DailyMissionUpgrade()
        {
            return new ApiRequest()
            {
                Path = "/api/daily/mission/upgrade"                
            };
        }
        
        public static ApiRequest DailyMissionRewardList(int grade)
        {
            // grade is an int and selects which reward list is read.
            return new ApiRequest()
            {
                Path = "/api/daily/mission/reward/list",
                Args = new Dictionary<string, object>()
                {
                    { "grade", grade }
                }
            };
        }
        
        public static ApiRequest DailyMissionPerform(long num)
        {
            // The mission number is a long. DailyMissionCancel takes the same key and type on its
            // own path.
            return new ApiRequest()
            {
                Path = "/api/daily/mission/perform",
                Args = new Dictionary<string, object>()
                {
                    { "num", num }
                }
            };
        }
        
        public static ApiRequest DailyMissionCancel(long num)
        {
            return new ApiRequest()
            {
                Path = "/api/daily/mission/cancel",
                Args = new Dictionary<string, object>()
                {
                    { "num", num }
                }
            };
        }
        
        public static ApiRequest DailyMissionReward(int point)
        {
            // point is sent as an int under "point".
            return new ApiRequest()
            {
                Path = "/api/daily/mission/reward",
                Args = new Dictionary<string, object>()
                {
                    { "point", point }
                }
            };
        }

        public static ApiRequest DailyMissionPopupList()
        {
            // This path ends with a slash, unlike the confirm path below.
            return new ApiRequest()
            {
                Path = "/api/daily/mission/complete/"
            };
        }
        
        public static ApiRequest DailyMissionPopupConfirm()
        {
            return new ApiRequest()
            {
                Path = "/api/daily/mission/complete/confirm"
            };
        }
        
        public static ApiRequest DailyMissionNotifyComplete(short missionId, short clearCount)
        {
            // This shares its path and keys with DailyMissionCounting. The difference is that id
            // is boxed as a short here and as a long there.
            return new ApiRequest()
            {
                Path = "/api/field/stage/play/daily/mission/perform",
                Args = new Dictionary<string, object>()
                {
                    { "id", missionId },
                    { "count", clearCount }
                }                
            };
        }

        public static ApiRequest DailyMissionCounting(long missionId, short clearCount)
        {
            // This is the long-id variant of DailyMissionNotifyComplete; count stays a short in
            // both.
            return new ApiRequest()
            {
                Path = "/api/field/stage/play/daily/mission/perform",
                Args = new Dictionary<string, object>()
                {
                    { "id", missionId },
                    { "count", clearCount }
                }                
            };
        }
        #endregion

        #region GatchaFactory
        public static ApiRequest GetGachaFee()
        {
            return new ApiRequest
            {
                Path = "/api/gatchar/main",
            };
        }
        
        public static ApiRequest DoPremiumGacha(int productNum)
        {
            // The premium variants send only productNum; the normal variants below also send
            // amount.
            return new ApiRequest
            {
                Path = "/api/gatchar/do/premium",
                Args = new Dictionary<string, object>
                {
                    { "productNum", productNum },
                }
            };
        }

        public static ApiRequest DoNormalGacha(int productNum, int amount)
        {
            // amount is passed as given, with no lower or upper bound applied.
            return new ApiRequest
            {
                Path = "/api/gatchar/do/normal",
                Args = new Dictionary<string, object>
                {
                    { "productNum", productNum },
                    { "amount", amount },
                }
            };
        }

        public static ApiRequest DoPremiumGemGacha(int productNum)
        {
            // The gem gacha variants add a "/gem" segment to the path but otherwise mirror the
            // monster ones.
            return new ApiRequest
            {
                Path = "/api/gatchar/do/gem/premium",
                Args = new Dictionary<string, object>
                {
                    { "productNum", productNum },
                }
            };
        }
        
        public static ApiRequest DoNormalGemGacha(int productNum, int amount)
        {
            return new ApiRequest
            {
                Path = "/api/gatchar/do/gem/normal",
                Args = new Dictionary<string, object>
                {
                    { "productNum", productNum },
                    { "amount", amount },
                }
            };
        }

        #endregion

        #region Player
        public static ApiRequest GetPlayerInformation()
        {
            return new ApiRequest
            {
                Path = "/api/player/main",
            };
        }

        public static ApiRequest TierUp()
        {
            return new ApiRequest
            {
                Path = "/api/player/tierup",
            };
        }
        #endregion

        #region Home

        public static ApiRequest GetPlayerDailyRewawrd(bool fromLogin = false)
        {
            // fromLogin defaults to false and is sent under "login" on /api/home, the path GetHome
            // uses without arguments.
            return new ApiRequest
            {
                Path = "/api/home",
                Args = new Dictionary<string, object>
                {
                    { "login", fromLogin }
                }
            };
        }


        public static ApiRequest CollectReward()
        {
            return new ApiRequest
            {
                Path = "/api/home/daily/reward"
            };
        }
        #endregion

        #region Coupon

        public static ApiRequest UseCoupon(string coupon)
        {
            // Trim removes surrounding whitespace, so " ABC " is sent as "ABC". A null coupon
            // throws NullReferenceException before any request exists.
            return new ApiRequest
            {
                Path = "/api/coupon/reward",
                Args = new Dictionary<string, object>()
                {
                    { "coupon", coupon.Trim() },
                }
            };
        }

        #endregion

        #region Achievement

        public static ApiRequest GetAchievementList()
        {
            return new ApiRequest
            {
                Path = "/api/achievement/list",
            };
        }

        public static ApiRequest GetUnconfirmedAchievementList()
        {
            return new ApiRequest()
            {
                Path = "/api/achievement/confirm/list"
            };
        }

        public static ApiRequest ClearUnconfirmedAchievementList()
        {
            // No achievement ids are sent. The confirm call has no arguments.
            return new ApiRequest()
            {
                Path = "/api/achievement/confirm"
            };
        }

        #endregion

        #region Entrance

        public static ApiRequest CheckId(string email)
        {
            // The parameter is named email but is sent under "id", the same key ResetPassword
            // uses.
            return new ApiRequest
            {
                Path = "/api/user/check/id",
                Args = new Dictionary<string, object>
                {
                    { "id", email },
                }
            };
        }

        public static ApiRequest CheckNickname(string nick)
        {
            // The nickname is sent without trimming, so surrounding spaces reach the server.
            return new ApiRequest
            {
                Path = "/api/player/check/nickname",
                Args = new Dictionary<string, object>()
                {
                    { "nickname", nick }
                }
            };
        }

        public static ApiRequest CreateCharacter(string nick, string recommender)
        {
            // Both values are passed unmodified; a null or empty recommender is not filtered out.
            return new ApiRequest
            {
                Path = "/api/player/create",
                Args = new Dictionary<string, object>()
                {
                    { "nickname", nick },
                    { "recommender", recommender },
                }
            };
        }

        public static ApiRequest Join(JoinForm join)
        {
            // JoinGuest posts the same JoinForm type to a separate guest path.
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/join",
                postData = JsonMapper.ToJson(join),
            };
        }

        public static ApiRequest Switch(SwitchForm join)
        {
            // Switch serializes a SwitchForm. GardetroChangeUser builds the same form type but
            // posts it to /api/user/change.
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/switch",
                postData = JsonMapper.ToJson(join),
            };
        }

        public static ApiRequest Login(LoginForm form)
        {
            // Login, LoginGuest and AutoLogin build identical requests: POST to /api/user/login
            // with a serialized LoginForm. Any difference between them must come from the form
            // contents.
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/login",
                postData = JsonMapper.ToJson(form),
            };
        }

        public static ApiRequest JoinGuest(JoinForm join)
        {
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/guest/join",
                postData = JsonMapper.ToJson(join),
            };
        }

        public static ApiRequest LoginGuest(LoginForm form)
        {
            // This is identical to Login. Unlike JoinGuest, there is no guest-specific path.
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/login",
                postData = JsonMapper.ToJson(form),
            };
        }

        public static ApiRequest CancelWithdraw(LoginForm form)
        {
            // This posts a LoginForm, the same type Login uses, to the withdraw-cancel path.
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/withdraw/cancel",
                postData = JsonMapper.ToJson(form),
            };
        }

        public static ApiRequest Logout()
        {
            return new ApiRequest
            {
                Path = "/api/user/logout",
            };
        }

        public static ApiRequest Withdraw()
        {
            return new ApiRequest
            {
                Path = "/api/user/withdraw",
            };
        }

        public static ApiRequest AutoLogin(LoginForm form)
        {
            return new ApiRequest
            {
                Method = "POST",
                Path = "/api/user/login",
                postData = JsonMapper.ToJson(form),
            };
        }
        #endregion

        #region Advice
        public static ApiRequest DisplayAdvice(int num)
        {
            // num is sent as an int. DamageTutorialEnd produces a request with the same path and
            // key.
            return new ApiRequest()
            {
                Path = "/api/advice/display",
                Args = new Dictionary<string, object>()
                {
                    { "num", num },
                }
            };
        }

        public static ApiRequest GetAdviceProducts(int num)
        {
            return new ApiRequest
            {
                Path = "/api/advice/product",
                Args = new Dictionary<string, object>()
                {
                    { "num", num },
                }
            };
        }

        public static ApiRequest PurchaseProducts(int productNum)
        {
            // The product number goes under "productNum" on the advice purchase path.
            return new ApiRequest
            {
                Path = "/api/advice/purchase",
                Args = new Dictionary<string, object>()
                {
                    { "productNum", productNum },
                }
            };
        }
        #endregion

        #region Collection 몬스터 도감
        public static ApiRequest GetCollectionList(int themeNum, int stageNum)
        {
            // The collection is scoped by the same theme and stage pair as GetStage.
            return new ApiRequest
            {
                Path = "/api/collection/list",
                Args = new Dictionary<string, object>
                {
                    { "themeNum", themeNum },
                    { "stageNum", stageNum },
                }
            };
        }

        public static ApiRequest GetMonsterCollectionInformation(int monsterNum)
        {
            return new ApiRequest
            {
                Path = "/api/collection/monster",
                Args = new Dictionary<string, object>
                {
                    { "monsterNum", monsterNum },
                }
            };
        }
        #endregion

        #region NoticeFactory

        public static ApiRequest NoticeList(int num = 0)
        {
            // num defaults to 0 and is always sent, even at its default.
            return new ApiRequest
            {
                Path = "/api/notice/list",
                Args = new Dictionary<string, object>
                {
                    { "num", num },
                }
            };
        }
        #endregion

        #region  Stage

        public static ApiRequest BeginStage(StageStartParameter param)
        {
            // The start parameters are posted as serialized StageStartParameter.
            return new ApiRequest
            {
                Path = "/api/field/stage/play/begin",
                Method = "POST",
                postData = JsonMapper.ToJson(param),
            };
        }

        public static ApiRequest BeginTowerStage(StageStartParameter param)
        {
            // The endpoint depends on prevStagePlayNum. Values below 1 go to holebegin; for
            // example, 0 goes to holebegin and 42 goes to sameholebegin. Both branches post the
            // same serialized param, and a null param throws on the field read.
            if (param.prevStagePlayNum < 1L)
            {
                return new ApiRequest
                {
                    Path = "/api/field/stage/play/holebegin",
                    Method = "POST",
                    postData = JsonMapper.ToJson(param),
                };                
            }
            else
            {
                return new ApiRequest
                {
                    Path = "/api/field/stage/play/sameholebegin",
                    Method = "POST",
                    postData = JsonMapper.ToJson(param),
                };              
            }
        }

        public static ApiRequest EndStage(StageEndParameter param)
        {
            // The end parameters are posted as serialized StageEndParameter.
            return new ApiRequest
            {
                Path = "/api/field/stage/play/end",
                Method = "POST",
                postData = JsonMapper.ToJson(param),
            };
        }

        public static ApiRequest RetryStage(int stageNum, long stagePlayNum, int themeNum, int vip)
        {
            // All four values are sent as given. vip is not gated here the way UpgradeMonster
            // gates it on premiumUpgrade.
            return new ApiRequest()
            {
                Path = "/api/field/stage/play/retry",
                Args = new Dictionary<string, object>
                {
                    { "stageNum", stageNum },
                    { "stagePlayNum", stagePlayNum },
                    { "themeNum", themeNum },
                    { "vip", vip },
                },
            };
        }
        
        public static ApiRequest RetryStage(StageResult stageResult)
        {
            // This overload copies four fields from a StageResult and delegates to the overload
            // above. A null stageResult throws NullReferenceException before a request is built.
            return RetryStage(stageResult.stageNum, stageResult.stagePlayNum, stageResult.themeNum, stageResult.vip);
        }

        public static ApiRequest CalculateCombat(CombatCalculateForm combatCalculateForm)
        {
            // The combat form is posted as serialized JSON.
            return new ApiRequest

            {
                // 도전진 전투 기록 전송 API
                Path = "/api/field/stage/play/calculate",
                Method = "POST",
                postData = JsonMapper.ToJson(combatCalculateForm),
            };
        }

        public static ApiRequest TutorialStatus(TutorialStatus status)
        {
            // The TutorialStatus enum is placed into Args as a raw value, like GatherYard's
            // YardType.
            return new ApiRequest()
            {
                Path = "/api/player/update/tutorial",
                Args = new Dictionary<string, object>
                {
                    { "tutorial", status }
                }
            };
        }

        public static ApiRequest DamageTutorialEnd(short tutorialAdviceNum)
        {
            // The short is cast to int and sent to /api/advice/display under "num", so the result
            // matches DisplayAdvice((int)tutorialAdviceNum), including the boxed type.
            return new ApiRequest()
            {
                Path = "/api/advice/display",
                Args = new Dictionary<string, object>
                {
                    {"num", (int)tutorialAdviceNum}
                }
            };
        }

        public static ApiRequest EssenceDungeonPlay(short level, bool isPracticeMode)
        {
            // isPracticeMode picks explay or play. level is boxed as a short.
            return new ApiRequest
            {
                Path = isPracticeMode? "/api/field/essence/dungeon/explay" : "/api/field/essence/dungeon/play",
                Args = new Dictionary<string, object>
                {
                    {"level", level}
                }
            };
        }

        public static ApiRequest EssenceDungeonComplete(EssenceDungeonCombatResult essenceDungeonCombatResult, bool isPracticeMode)
        {
            // The practice flag is not remembered between calls, so a run begun with
            // EssenceDungeonPlay(level, true) reaches excomplete only if true is passed here as
            // well.
            return new ApiRequest
            {
                Path = isPracticeMode ? "/api/field/essence/dungeon/excomplete" : "/api/field/essence/dungeon/complete",
                Method = "POST",
                postData = JsonMapper.ToJson(essenceDungeonCombatResult)
            };
        }
        #endregion


        #region 길드 습격전
        public static ApiRequest RaidInfomation()
        {
            return new ApiRequest
            {
                Path = "/api/raid/info"
            };
        }

        public static ApiRequest RaidRewardInfo()
        {
            return new ApiRequest 
            {
                Path = "/api/raid/comtable"
            };
        }

        public static ApiRequest RaidFriendBonus(RaidInfo info)
        {
            // This reads info.raidRunningStatus.statusNum, so a null info or null
            // raidRunningStatus throws. The other raid builders take statusNum directly as an int.
            return new ApiRequest
            {
                Path = "/api/raid/appendix",
                Args = new Dictionary<string, object>
                {
                    { "statusNum", info.raidRunningStatus.statusNum },
                }
            };
        }

        public static ApiRequest RaidStart(int last, int num, int vipFreeChance)
        {
            // vipFreeChance is sent under "vip"; last and num are sent as given.
            return new ApiRequest
            {
                Path ="/api/raid/start",
                Args = new Dictionary<string, object>
                {
                    { "last", last },
                    { "num", num },
                    { "vip", vipFreeChance },
                }
            };
        }

        public static ApiRequest RaidHistory(int statusNum)
        {
            // This raid builder and the ones below identify the raid by statusNum alone.
            return new ApiRequest
            {
                Path = "/api/raid/history",
                Args = new Dictionary<string, object>
                {
                    { "statusNum", statusNum },
                }
            };
        }

        public static ApiRequest RaidCombatResult(RaidCombatResult raidResult)
        {
            // The raid result is posted as serialized JSON to /api/raid/started.
            return new ApiRequest
            {
                Path = "/api/raid/started",
                Method = "POST",
                postData = JsonMapper.ToJson(raidResult)
            };
        }

        public static ApiRequest RaidGetReward(int statusNum)
        {
            return new ApiRequest
            {
                Path = "/api/raid/compen",
                Args = new Dictionary<string, object>
                {
                    { "statusNum", statusNum },
                }
            };
        }

        public static ApiRequest RaidRankList(int statusNum)
        {
            return new ApiRequest
            {
                Path = "/api/raid/ranklist",
                Args = new Dictionary<string, object>()
                {
                    { "statusNum", statusNum },
                }
            };
        }

        public static ApiRequest RaidJoinGift(int statusNum)
        {
            return new ApiRequest
            {
                Path = "/api/raid/joingift",
                 Args = new Dictionary<string, object>
                 {
                     { "statusNum", statusNum },
                 }
            };
        }
        #endregion

        #region GideInstall
        public static ApiRequest GemInstall(int slotNo, long playerMonsterNum, long playerGemNum)
        {
            // slotNo is sent under "kind", not under a slot key. GemUninstall uses the same three
            // keys.
            return new ApiRequest
            {
                Path = "/api/inventory/gem/install",
                Args = new Dictionary<string, object>
                {
                    { "kind", slotNo},
                    { "playerMonsterNum", playerMonsterNum },
                    { "playerGemNum", playerGemNum }
                }
            };
        }

        public static ApiRequest GemUninstall(int slotNo, long playerMonsterNum, long playerGemNum)
        {
            // This mirrors GemInstall on the uninstall path with identical keys.
            return new ApiRequest
            {
                Path = "/api/inventory/gem/uninstall",
                Args = new Dictionary<string, object>
                {
                    { "kind", slotNo},
                    { "playerMonsterNum", playerMonsterNum },
                    { "playerGemNum", playerGemNum }
                }
            };
        }
        #endregion

        #region 환생
        public static ApiRequest Reincarnation()
        {
            return new ApiRequest()
            {
                Path = "/api/player/revive",
            };
        }
        #endregion


        #region ChampionShip
        public static ApiRequest GetChampionshipRanking()
        {
            return new ApiRequest()
            {
                Path = "/api/field/rally/ranks",
            };
        }
        
        public static ApiRequest GetChampionshipReward(long rallyNum)
        {
            // rallyNum is a long, while GetChampionshipRecord's playerNum below is an int.
            return new ApiRequest()
            {
                Path = "/api/field/rally/comps",
                Args = new Dictionary<string, object>
                {
                    {"rallyNum", rallyNum},
                    
                }
            };
        }
        
        public static ApiRequest GetChampionshipRecord(int playerNum)
        {
            // playerNum is sent as an int.
            return new ApiRequest()
            {
                Path = "/api/field/rally/rankinfo",
                Args = new Dictionary<string, object>
                {
                    {"playerNum", playerNum},

                }
            };
            
        }
        
        #endregion
        
        // VIP Rewards
        public static ApiRequest VipDaily()
        {
            // This VIP builder and the three after it take no arguments; only the path differs.
            return new ApiRequest()
            {
                Path = "/api/player/vipdaily",
            };
        }
        
        public static ApiRequest VipRetention()
        {
            return new ApiRequest()
            {
                Path = "/api/player/vipretention",
            };
        }
        
        public static ApiRequest VipFree()
        {
            return new ApiRequest()
            {
                Path = "/api/player/vipfree",
            };
        }

        public static ApiRequest VipInfo()
        {
            return new ApiRequest()
            {
                Path = "/api/player/vipinfo",
            };

        }
        
        //power
        public static ApiRequest PlayerScore()
        {
            return new ApiRequest()
            {
                Path = "/api/home/combat/power"
            };
            
        }
        
        // Lock & Unlock
        public static ApiRequest CardLock(long[] nums)
        {
            // This uses the same "playerMonsterNums" key as SellMonster. CardUnlock differs only
            // in its path.
            return new ApiRequest()
            {
                Path = "/api/inventory/lock",
                Args = new Dictionary<string, object>
                {
                    {"playerMonsterNums", nums}
                }
            };
        }
        
        public static ApiRequest CardUnlock(long[] nums)
        {
            return new ApiRequest()
            {
                Path = "/api/inventory/unlock",
                Args = new Dictionary<string, object>
                {
                    {"playerMonsterNums", nums}
                }
            };
        }

        public static ApiRequest Recommend(string nick)
        {
            // Trim turns " Bob " into "Bob". A null nick throws NullReferenceException here.
            return new ApiRequest()
            {
                Path = "/api/player/recommender/add",
                Args = new Dictionary<string, object>()
                {
                    {"recommender", nick.Trim()}
                }
            };
        }

        public static ApiRequest GardetroChangeUser(string newMemberId, string oldId)
        {
            // newMemberId goes into the form's member-number field and oldId into deviceId. The
            // form is posted to /api/user/change, not to /api/user/switch, which Switch uses.
            var join = new SwitchForm()
            {
                naverMemberNum = newMemberId,
                deviceId = oldId,
            };
            return new ApiRequest
            {
                Path = "/api/user/change",
                Method = "POST",
                postData = JsonMapper.ToJson(join),
            };
        }

        public static ApiRequest QQAuthToken(ApiRequestFactory.QQAuthTokenData data)
        {
            // This posts the nested QQAuthTokenData, whose public username, userId and sign fields
            // become the JSON keys.
            return new ApiRequest
            {
                Path = "/api/req/qqaccount",
                Method = "POST",
                postData = JsonMapper.ToJson(data)
            };
        }
        
        // USE ONLY FOR Tencent QQ
        public static ApiRequest QQNep(IapQQ iap)
        {
            // The serialized IapQQ is posted to the qqnep charge path.
            return new ApiRequest
            {
                Path= "/api/shop/charge/qqnep",
                Method ="POST",
                postData = JsonMapper.ToJson(iap)
            };
        }
        
        
        // USE ONLY FOR Tencent QQ
        public static ApiRequest QQCheck(string billNo)
        {

            // billNo is sent as given, without trimming or a null check.
            return new ApiRequest
            {
                Path = "/api/shop/charge/qqcheck",
                Args = new Dictionary<string, object>
                {
                    { "billNo", billNo }
                }
            };
        }
    }


}
