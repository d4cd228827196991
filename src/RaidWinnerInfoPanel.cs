/*
 * Shows the result of a finished raid: the top player's name, star level, deck and totals, a
 * ranking list built from prefabs with each row's reward, the viewer's own row, and the
 * reward-claim button. Initialize drives everything and calls SetRankList, which also looks up the
 * session player whose number goes into the PlayerPrefs key written when the reward is refused or
 * claimed. The button handler GetRewardButtonClick either closes the panel or sends the claim
 * through CallGetRewardApi, whose server errors go to errorHandler. Clicking a rank bar opens that
 * player's friend profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

public class RaidWinnerInfoPanel : MonoBehaviour
{
    public RaidReadyManager raidManager;

    public CombatDeckSelectPanel.DeckInfoPanel deckInfoPanel;
	
	public List<MonsterCard> cards;
	public UILabel rankLabel;
	public UISprite starSprite;
	public UILabel nameLabel;
	public UILabel damageSumLabel;
	public UILabel enterCountLabel;
	public UILabel lastAttackPlayerNameLabel;

	public RaidLastAttackReward lastAttackReward;

    public GameObject rankGrid;
    public GameObject raidRankBarPrefab;

	public UILabel rewardButtonLabel;    
    public UIImageButton getRewardButton;
    public UIDraggablePanel rankDragPanel;

    RaidInfo raidInfo;

    public RaidRankBar myRankBar;

   /// <summary>
   /// Assigned in SetRankList; Initialize's PlayerPrefs write and OnClickRankBar depend on that
   /// having run.
   /// </summary>
   Player player;

   /// <summary>
   /// Starts true and, in Initialize, is only set false for an unranked player who cannot qualify;
   /// a successful claim also clears it.
   /// </summary>
   bool rewardPossible=true;

   public void Initialize(Zenrilin.Model.RaidInfo info,RaidReadyManager manager)
   {
        // Nothing is shown unless both the info and its first player exist.
        if (info == null) return;
        raidManager = manager;
        raidInfo = info;        
        if (info.firstPlayerInfo != null)
        {
           lastAttackReward.SetReward(info);
            if (info.lastAttakPlayerInfo != null)
            {
                lastAttackPlayerNameLabel.text=info.lastAttakPlayerInfo.nickname;
            }
            else
            {
                lastAttackPlayerNameLabel.text = "-";
            }

            // Star sprites exist for 1 to 5; e.g. reviveCount 3 selects "icon_card_s_star_3", and
            // any other count hides the star.
            if (info.firstPlayerInfo.reviveCount > 0 && info.firstPlayerInfo.reviveCount<6)
            {
                starSprite.spriteName="icon_card_s_star_"+info.firstPlayerInfo.reviveCount.ToString();
                starSprite.gameObject.SetActive(true);
            }
            else
            {
                starSprite.gameObject.SetActive(false);
            }
            nameLabel.text=info.firstPlayerInfo.nickname;
            rankLabel.text="1"+Localization.Localize("RANK");

            // The first rank entry supplies the top player's total damage and join count.
            if (info.raidRankReward.rankDataList.Count > 0)
            {
                damageSumLabel.text = info.raidRankReward.rankDataList[0].totalDamage.ToString("N0");
                enterCountLabel.text = info.raidRankReward.rankDataList[0].joinCount.ToString() + Localization.Localize("COUNT");
            }
            else
            {
                damageSumLabel.text = "-";
                enterCountLabel.text = "-";
            }

            for (int i=0; i<cards.Count;i++)
            {
                // Cards beyond the deck size are hidden; filled cards show the monster name and
                // open its info panel on long press.
                if (info.firstPlayerInfo.deckInfo.Count > i)
                {
                    cards[i].Monster = info.firstPlayerInfo.deckInfo[i];
                    cards[i].LongPressAction = OnLongPressCard;
                    cards[i].StatLabel.enabled = true;
                    cards[i].StatLabel.text = info.firstPlayerInfo.deckInfo[i].monsterName;

                }
                else
                {
                    cards[i].gameObject.SetActive(false);
                }
            }
            
            // Must run before the reward logic below, since it sets player, which the PlayerPrefs
            // key needs.
            SetRankList(info);

            deckInfoPanel.Update(info.firstPlayerInfo.deckInfo);

            // A ranked player stays eligible here even if compCount is not 0; the button condition
            // below still requires compCount 0.
            if(raidInfo.raidRank.rank>0)
            {
                rewardPossible=true;
            }
            else
            {
                if(raidInfo.playerRaidHistory == null || raidInfo.playerRaidHistory.raidDamage <= raidInfo.raidMonster.minDamage || raidInfo.compCount!=0)
                {
                    rewardPossible=false;
                }
            }

            // Three outcomes: claimable enables the button; not eligible shows OK and writes the
            // flag; eligible but with compCount not 0 or the raid not ended leaves the button as
            // it was.
            if(raidInfo.raidRunningStatus.raidStatus==RaidStatus.END && raidInfo.compCount==0 && rewardPossible)
            {
                getRewardButton.isEnabled=true;
                rewardButtonLabel.text=Localization.Localize("RAID_REWARD_POSSIBLE");
            }
            else if(!rewardPossible)
            {
                rewardButtonLabel.text=Localization.Localize("BTN_OK");
                // Key is "RaidReward" + player number + status number with no separator, e.g.
                // player 42 and status 7 give "RaidReward427"; it is the same key and value
                // CallGetRewardApi writes after a successful claim.
                PlayerPrefs.SetInt("RaidReward"+player.playerNum.ToString()+raidInfo.raidRunningStatus.statusNum.ToString(),1);
                PlayerPrefs.Save();
            }
        }
   }

   //현재 레이드 정보를 이용해 자신의 보상금액 계산
   int RewardNepByRank(RaidRewardComtable table,int rank)
   {
        // Maps a 1-based position to a reward row with the same bands as the reward panel: 1 to 0,
        // 2–5 to 1, 6–10 to 2, on up to 76–100 to 7; e.g. 42 gives 5, and any position outside
        // 1–100 falls back to row 0.
        int rewardIndex=0;
        if(rank==1)
        {
            rewardIndex=0;
        }
        else if(  2<=rank && rank <=5)
        {
            rewardIndex=1;
        }
        else if(  6<=rank && rank <=10)
        {
            rewardIndex=2;
        }
        else if( 11<=rank && rank <=20)
        {
            rewardIndex=3;
        }
        else if( 21<=rank && rank <=30)
        {
            rewardIndex=4;
        }
        else if( 31<=rank && rank <=50)
        {
            rewardIndex=5;
        }
        else if( 51<=rank && rank <=75)
        {
            rewardIndex=6;
        }
        else if( 76<=rank && rank <=100)
        {
            rewardIndex=7;
        }
        return rewardIndex;
   }

   //랭킹리스트 셋팅
   public void SetRankList(RaidInfo info)
   {
        // Adds one bar per rank entry under rankGrid; position n is index + 1, and its reward
        // comes from the comTable column at GetVerticalIndex and row RewardNepByRank(n). The table
        // is read through the raidInfo field rather than info, so Initialize must have set it.
        for (int rankCount = 0; rankCount < info.raidRankReward.rankDataList.Count; rankCount++)
        {
            GameObject bar=NGUITools.AddChild(rankGrid,raidRankBarPrefab);
            RaidRankBar tempBar=bar.GetComponent<RaidRankBar>();
            UIButtonMessage message = tempBar.GetComponent<UIButtonMessage>();
            if (message != null)
            {
                // The bar's button message is sent to this panel's GameObject.
                message.target = gameObject;
            }
            tempBar.SetRankBar(rankCount+1,info.raidRankReward.rankDataList[rankCount],raidInfo.comTable[raidInfo.GetVerticalIndex()].rewardNepList[RewardNepByRank(raidInfo.comTable[raidInfo.GetVerticalIndex()],rankCount+1)]);
        }
        // The grid lays out the new bars via repositionNow; the scroll reset only happens when the
        // drag panel is active in the hierarchy.
        rankGrid.GetComponent<UIGrid>().repositionNow=true;

        if(rankDragPanel.gameObject.activeInHierarchy)
        {
            rankDragPanel.ResetPosition();
        }
        player=Zenrilin.Util.SessionUtil.FindPlayer();
        // Same threshold as the reward rule: no history or damage not above minDamage shows "-"
        // for rank and 0 reward, and the damage text is "-" only when there is no history.
        if (raidInfo.playerRaidHistory == null || raidInfo.playerRaidHistory.raidDamage <= raidInfo.raidMonster.minDamage)
        {
            myRankBar.rankLabel.text="-";
            myRankBar.damageLabel.text = raidInfo.playerRaidHistory == null ? "-" : raidInfo.playerRaidHistory.raidDamage.ToString();

            myRankBar.enterCountLabel.text=raidInfo.raidHistories.Count.ToString();
            myRankBar.nameLabel.text=player.nickname;
            myRankBar.rewardNepLabel.text="0";
        }
        else
        {
            myRankBar.rankLabel.text=raidInfo.raidRank.rank.ToString()+Localization.Localize("RANK");
            myRankBar.damageLabel.text=raidInfo.playerRaidHistory.raidDamage.ToString();

            myRankBar.enterCountLabel.text=raidInfo.raidHistories.Count.ToString();
            myRankBar.nameLabel.text=player.nickname;
            // The own reward reads the same column as the list rows, with the row from
            // raidInfo.GetRankIndex.
            myRankBar.rewardNepLabel.text=raidInfo.comTable[raidInfo.GetVerticalIndex()].rewardNepList[raidInfo.GetRankIndex(raidInfo.raidRank.rank)].ToString();
        }
   }

   /// <summary>
   /// Long press on a deck card opens MonsterInfoPanel for its monster; a card without one does
   /// nothing.
   /// </summary>
   void OnLongPressCard(MonsterCard card)
    {
        Monster m = card.Monster;
        if (m != null)
            SceneManager.Instance.ShowPanel("MonsterInfoPanel", m, new MonsterInfoPanel.Options());

    }

   /// <summary>
   /// When eligible it disables the button before the request so it cannot be pressed again while
   /// waiting; otherwise it just closes the panel. CallGetRewardApi is started by name, so renaming
   /// that method breaks this call only at run time.
   /// </summary>
   IEnumerator GetRewardButtonClick()
   {
        if(rewardPossible)
        {
            getRewardButton.isEnabled=false;
            yield return StartCoroutine("CallGetRewardApi");
        }
        else
        {
            gameObject.SetActive(false);
            yield break;
        }
   }

   //보상받기 API 요청
   IEnumerator CallGetRewardApi()
   {
        // Returns the enumerator from Send, so the caller's yield waits for the response. A true
        // boolean counts as success and any other value shows the failure popup; both paths hide
        // the panel afterwards, and error codes go to errorHandler.
        return Zenrilin.Support.ApiRequestFactory.RaidGetReward(raidInfo.raidRunningStatus.statusNum).Send<object>((r) =>
        {           
            if (r is bool && (bool)r)
            {
                getRewardButton.isEnabled=false;
                rewardButtonLabel.text=Localization.Localize("RAID_REWARD_END");
                string head=Localization.Localize("RAID_REWARD_POPUP_HEAD");
                string tail=Localization.Localize("RAID_REWARD_POPUP_TAIL");
                // The popup amount is recomputed from the current column and rank row, then
                // wrapped in the localized head and tail texts.
                string rewardNep=raidInfo.comTable[raidInfo.GetVerticalIndex()].rewardNepList[raidInfo.GetRankIndex(raidInfo.raidRank.rank)].ToString();

                // The voice clip plays only when the "sfx" option is on.
                if (Zenrilin.Support.Constant.Configuration("sfx"))
                    AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Voice/voice_best_2", typeof(AudioClip)), gameObject.transform.position);

                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, head+rewardNep+tail);
                // Clearing rewardPossible and storing the PlayerPrefs flag record the claim for
                // this player and raid status.
                rewardPossible=false;

                PlayerPrefs.SetInt("RaidReward"+player.playerNum.ToString()+raidInfo.raidRunningStatus.statusNum.ToString(),1);
                PlayerPrefs.Save();
            }
            else
            {
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_GET_RAID_REWARD");
            }
                
            gameObject.SetActive(false);
        }, errorHandler);
   }

    /// <summary>
    /// Each code from 6001 to 6008 shows its own fixed message key, 6009 to 6013 show the server's
    /// message, and every handled code passes GoMain as the popup callback and returns true; any
    /// other code returns false.
    /// </summary>
    bool errorHandler(int code, string msg)
    {
        Debug.Log("error : " + code);
        switch (code)
        {
            case 6001:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "TIMEOUT_EXPIRED", GoMain);
                return true;

            case 6002:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_DAMAGE", GoMain);
                return true;

            case 6003:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_DAMAGE", GoMain);
                return true;

            case 6004:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_EXPIRE", GoMain);
                return true;

            case 6005:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_PARAMETER", GoMain);
                return true;

            case 6006:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_CHECKSUM", GoMain);
                return true;

            case 6007:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_OVERTIME_ACCOUNTS", GoMain);
                return true;

            case 6008:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_HISTORY_NUM", GoMain);
                return true;

            case 6009:
            case 6010:
            case 6011:
            case 6012:
            case 6013:
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, GoMain);
                return true;
        }

        return false;
    }

    void GoMain()
    {
        SceneManager.Instance.GoBack();
    }

    void ShowMyRecord()
    {
        raidManager.raidDamageSumPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ignores clicks until SetRankList has set player, and bars without a positive playerNum.
    /// Input is blocked while the friend info request runs, and onInformationFriend unblocks it.
    /// </summary>
    void OnClickRankBar(Object obj)
    {
        if (player != null && obj != null && obj is GameObject)
        {
            GameObject btn = obj as GameObject;
            RaidRankBar bar = btn.GetComponent<RaidRankBar>();
            if (bar != null && bar.rankData != null && bar.rankData.playerNum > 0)
            {
                SceneManager.Instance.EnableClick(false);
                SceneManager.Instance.Popup("LoadingPopup").ShowProgress<FriendSearch>(Zenrilin.Support.ApiRequestFactory.FriendInfo(bar.rankData.playerNum), onInformationFriend, null);
            }
        }
    }

    /// <summary>
    /// Re-enables clicks for any result and shows the profile only when one came back.
    /// </summary>
    void onInformationFriend(FriendSearch fs)
    {
        SceneManager.Instance.EnableClick(true);
        if (fs != null)
        {
            SceneManager.Instance.ShowPanel("FriendInformationPopup", fs);
        }
    }
}
