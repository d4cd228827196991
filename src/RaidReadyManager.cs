/*
 * Runs the raid lobby panel. Start shows a loading popup and fetches the raid info. Depending on
 * what comes back, it chains further requests by coroutine name, each writing into the shared
 * raidInfo. It then fills labels and child panels from raidInfo and picks a RaidState, whose
 * setter switches titles, buttons, background tint, monster sprite and music. The remain timer
 * receives this manager in its Init and calls back RaidTimeOver and LastAttackUIMove, so raidInfo
 * must be loaded before that Init runs.
 */
using Zenrilin.Model;
using Zenrilin.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Support;

public class RaidReadyManager : PanelBase
{
	/// <summary>
	/// Backing field for raidState; it is written only in the setter, after that state's UI changes
	/// have been applied.
	/// </summary>
	[SerializeField]RaidState state;

	public AudioSource audioSource;
	public AudioClip bgmRaid;
	public AudioClip bgmPeace;
	public AudioClip raidEndClip;

	public UISprite bg;
	public List<UISprite> monsterSprites;

	public RaidReadyRemainTimer raidReadyRemainTimer;
	public RaidReadyMonsterInfo raidReadyMonsterInfo;

	public UIImageButton damageSumButton;
	public UILabel damageSumLabel;
	public UILabel minDamageLabel;
	public RaidDamageSumPanel raidDamageSumPanel;

	public UIImageButton rewardButton;
	public UILabel rankLabel;
	public UILabel nepLabel;
	public RaidRewardPanel raidRewardPanel;

	public UIImageButton combatReadyButton;
	public GameObject combatReadyNepPrice;
	public GameObject combatReadyNoNepPrice;
	public UILabel playFeeNepLabel;
	public RaidCombatReadyPanel raidCombatReadyPanel;

	public GameObject peaceTitle;
	public GameObject clearTitle;
	public GameObject accountingTitle;

	public List<UISprite> nepIcons;

	public RaidInfo raidInfo;

	public GameObject lastAttackRewardObject;
	public GemObject lastAttackRewardGem;
	public MonsterCard lastAttackRewardCard;
	public VipBenefitCounter vipBenefitCounter;
	public RaidLastAttackReward raidLastAttackReward;

	public RaidWinnerInfoPanel raidWinnerInfoPanel;

	float remainEnterTime = 10;

	/// <summary>
	/// Each assignment re-applies the whole UI for the target state, even if it equals the current
	/// one; NONE only stores the value and touches no UI.
	/// </summary>
	public RaidState raidState
	{
		get
		{
			return state;
		}
		set
		{
			switch (value)
			{
				case RaidState.PEACE:
					raidReadyRemainTimer.gameObject.SetActive(false);
					peaceTitle.SetActive(true);
					clearTitle.SetActive(false);
					raidReadyMonsterInfo.gameObject.SetActive(false);

					damageSumButton.isEnabled = false;
					rewardButton.isEnabled = false;
					combatReadyButton.isEnabled = false;

					vipBenefitCounter.gameObject.SetActive(false);
					raidCombatReadyPanel.vipBenefitCounter.gameObject.SetActive(false);

					damageSumLabel.text = "-";
					minDamageLabel.text = "Min    -   ";
					nepLabel.text = "   -";
					rankLabel.text = "-";

					// Every nep icon is dimmed to 30% grey while there is no raid.
					foreach (UISprite sprite in nepIcons)
					{
						sprite.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
					}

					bg.color = new Color(1, 1, 1); ;
					// The color tween runs only in the red-tinted COMBAT and BOSS_KILLED states,
					// so it is stopped here to keep the background white.
					bg.GetComponent<TweenColor>().enabled = false;

					foreach (UISprite sprite in monsterSprites)
					{
						sprite.gameObject.SetActive(false);
					}

					state = value;
					break;

				case RaidState.COMBAT:
					// The shared music manager is called with false before the panel's own
					// audioSource plays the raid clip; with the "bgm" setting off, no music plays
					// at all.
					MusicManager.SetBGM(false);

					if (Constant.Configuration("bgm", null))
					{
						audioSource.clip = bgmRaid;
						audioSource.Play();
					}

					raidReadyRemainTimer.gameObject.SetActive(true);
					peaceTitle.SetActive(false);
					clearTitle.SetActive(false);
					raidReadyMonsterInfo.gameObject.SetActive(true);

					damageSumButton.isEnabled = true;
					rewardButton.isEnabled = true;
					combatReadyButton.isEnabled = true;

					bg.color = new Color(0.7372549f, 0, 0);
					bg.GetComponent<TweenColor>().enabled = true;

					// monsterNum is 1-based: monsterNum 3 selects monsterSprites[2]. This needs
					// raidMonster set and monsterNum between 1 and monsterSprites.Count.
					monsterSprites[raidInfo.raidMonster.monsterNum - 1].color = new Color(1, 1, 1);
					monsterSprites[raidInfo.raidMonster.monsterNum - 1].gameObject.SetActive(true);

					state = value;
					break;

				case RaidState.BOSS_KILLED:
					MusicManager.SetBGM(false);

					if (Constant.Configuration("sfx", null))
					{
						// The end sound is a one-shot clip at this object's position and is gated
						// separately by the "sfx" setting.
						AudioSource.PlayClipAtPoint(this.raidEndClip, this.gameObject.transform.position);
					}

					if (Constant.Configuration("bgm", null))
					{
						audioSource.clip = bgmRaid;
						audioSource.Play();
					}

					raidReadyRemainTimer.gameObject.SetActive(true);
					peaceTitle.SetActive(false);
					clearTitle.SetActive(true);

					// RaidTimeOver sets the status to ACCOUNTS before switching to this state, so
					// a countdown that runs out locally also shows the accounting title.
					accountingTitle.SetActive(raidInfo.raidRunningStatus.raidStatus == RaidStatus.ACCOUNTS);

					raidReadyMonsterInfo.gameObject.SetActive(false);

					// This state can be entered from the timer while another panel is in front, so
					// the lobby is brought back and panel history cleared.
					if (!(SceneManager.GetCurrentPanel() is RaidReadyManager))
					{
						SceneManager.ShowPanel("RaidReadyManager", null);
						SceneManager.ResetPanelHistory();												
					}

					damageSumButton.isEnabled = true;
					rewardButton.isEnabled = true;
					combatReadyButton.isEnabled = false;

					// Only the icon at index 1 is greyed here; the other icons keep their current
					// colour.
					nepIcons[1].color = new Color(0.3f, 0.3f, 0.3f, 1.0f);

					bg.color = new Color(0.7372549f, 0, 0);
					bg.GetComponent<TweenColor>().enabled = true;

					// The same sprite as in COMBAT is reused but tinted black.
					monsterSprites[raidInfo.raidMonster.monsterNum - 1].color = new Color(0f, 0f, 0f);
					monsterSprites[raidInfo.raidMonster.monsterNum - 1].gameObject.SetActive(true);

					vipBenefitCounter.gameObject.SetActive(false);
					raidCombatReadyPanel.vipBenefitCounter.gameObject.SetActive(false);

					state = value;
					break;

				case RaidState.NONE:
					state = value;

					break;
			}
		}
	}

	/// <summary>
	/// The parameters are ignored; all setup happens in Start.
	/// </summary>
	public override void Show(params object[] param)
	{
		base.Show();
	}

	/// <summary>
	/// Each named coroutine finishes before the next starts, so every call can read what the
	/// previous callbacks stored in raidInfo.
	/// </summary>
	private IEnumerator Start()
	{
		this.SceneManager.HeaderPanel.Options = HeaderOptions;

		//로딩화면
		this.SceneManager.Popup("LoadingPopup").Show(null, null);
		this.SceneManager.Popup("LoadingPopup").DimBG.SetActive(true);
		this.SceneManager.Popup("LoadingPopup").DimBG.GetComponent<UISprite>().alpha = 1;

		// raidInfo is set only inside this request's callback, so it is still null here if no
		// response arrived.
		yield return StartCoroutine("CallRaidInfoApi");

		if (raidInfo != null)
		{
			// The history and friend bonus calls read raidRunningStatus.statusNum, so they need
			// raidRunningStatus to be set.
			if (raidInfo.raidRunningStatus != null || raidInfo.raidMonster != null || raidInfo.raidRank != null)
			{
				// History and friend bonus both need statusNum. The reward table is fetched
				// whenever any one of the three parts is present.
				if (raidInfo.raidRunningStatus != null)
				{
					yield return StartCoroutine("CallRaidHistoryListApi");
					yield return StartCoroutine("CallRaidFriendBonusApi");
				}
				yield return StartCoroutine("CallRaidRewardInfoApi");
			}

			// A disabled raid skips all label filling and goes straight to PEACE.
			if (raidInfo.enable)
			{
				if (raidInfo.comTable != null)
				{
					foreach (RaidRewardComtable comtable in raidInfo.comTable)
					{
						// Reward amounts are set on each row before the nep label below is filled.
						comtable.SetRewardNep();
					}
				}

				if (raidInfo.playerRaidHistory != null)
				{
					// leftLastFreeJoin is used as the seconds left on the paid-entry countdown.
					SetCombatReadyButton(raidInfo.leftLastFreeJoin);
					damageSumLabel.text = raidInfo.playerRaidHistory.raidDamage.ToString("N0");
				}
				else
				{
					combatReadyNepPrice.SetActive(false);
					combatReadyNoNepPrice.SetActive(true);
					raidCombatReadyPanel.nepPrice.SetActive(false);
					raidCombatReadyPanel.noNepPrice.SetActive(true);

					damageSumLabel.text = "0";
				}

				if (raidInfo.raidMonster != null)
				{
					// These Inits also read raidRunningStatus, so a monster without a running
					// status would fail here.
					raidReadyMonsterInfo.Init(raidInfo);
					raidReadyRemainTimer.Init(raidInfo, this);
					raidDamageSumPanel.Init(raidInfo);
					raidCombatReadyPanel.SetFriendBonus(raidInfo);
					minDamageLabel.text = "Min " + raidInfo.raidMonster.minDamage.ToString("N0");
					nepLabel.text = raidRewardPanel.GetRewardNep(raidInfo).ToString();
				}

				if (raidInfo.raidHistories != null && raidInfo.raidHistories.Count > 0)
				{
					// This Init may run a second time, after the one above.
					raidDamageSumPanel.Init(raidInfo);
				}

				if (raidInfo.raidRank != null)
				{
					// Ranks above 50 show a percentage with format "##.#": 12.34 gives "12.3%" and
					// 0.5 gives ".5%". Rank 7 shows "7" plus the localized RANK text.
					if (raidInfo.raidRank.rank > 50)
					{
						rankLabel.text = raidInfo.raidRank.persent.ToString("##.#") + "%";
					}
					else
					{
						rankLabel.text = raidInfo.raidRank.rank + Localization.Localize("RANK");
					}
				}

				if (raidInfo.raidRunningStatus != null)
				{
					if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.END || raidInfo.raidRunningStatus.raidStatus == RaidStatus.ACCOUNTS)
					{
						raidLastAttackReward.SetReward(raidInfo);

						Player player = SessionUtil.FindPlayer();

						// The winner popup appears only for an END raid with compCount 0 and no
						// stored flag. The key is plain concatenation: player 12 with status 345
						// gives "RaidReward12345".
						if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.END && raidInfo.compCount == 0)
						{
							if (!PlayerPrefs.HasKey("RaidReward" + player.playerNum + raidInfo.raidRunningStatus.statusNum))
							{
								yield return StartCoroutine("CallRaidRankRewardApi");

								// The first-place lookup reads rankDataList[0], so it runs only
								// when the list has entries.
								if (raidInfo.raidRankReward.rankDataList.Count > 0)
								{
									yield return StartCoroutine("Call1stPlayerInfoApi");
								}

								if (raidInfo.raidRankReward.lastPlayerNum > 0)
								{
									yield return StartCoroutine("CallLastAttackPlayerInfoApi");
								}

								raidWinnerInfoPanel.Initialize(raidInfo, this);
								raidWinnerInfoPanel.gameObject.SetActive(true);
							}
						}

						// END and ACCOUNTS both show the killed layout; EXPIRED shows PEACE; any
						// other status counts as an ongoing fight.
						raidState = RaidState.BOSS_KILLED;
					}
					else if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.EXPIRED)
					{
						raidState = RaidState.PEACE;
					}
					else
					{
						raidState = RaidState.COMBAT;
					}
				}
				else
				{
					raidState = RaidState.PEACE;
				}
			}
			else
			{
				raidState = RaidState.PEACE;
			}

			// On END and ACCOUNTS the reward is set twice, first above and then here with the same
			// raidInfo.
			raidLastAttackReward.SetReward(raidInfo);
		}
		else
		{
			raidState = RaidState.PEACE;
			raidLastAttackReward.SetReward(null);
		}

		this.SceneManager.Popup("LoadingPopup").Hide();
	}

	/// <summary>
	/// Only this first request passes ErrorHandler; the later requests give no error handler.
	/// </summary>
	private IEnumerator CallRaidInfoApi()
	{
		return ApiRequestFactory.RaidInfomation().Send<RaidInfo>(r =>
		{
			raidInfo = r;
		}, ErrorHandler);
	}

	private IEnumerator CallRaidHistoryListApi()
	{
		// A null response keeps any histories already stored.
		return ApiRequestFactory.RaidHistory(raidInfo.raidRunningStatus.statusNum).Send<List<PlayerRaidHistory>>(r =>
		{
			if (r != null)
			{
				raidInfo.raidHistories = r;
			}
		});
	}

	private IEnumerator CallRaidFriendBonusApi()
	{
		return ApiRequestFactory.RaidFriendBonus(raidInfo).Send<RaidFriendBonus>(r =>
		{
			raidInfo.friendBonus = r;
		});
	}

	private IEnumerator CallRaidRewardInfoApi()
	{
		return ApiRequestFactory.RaidRewardInfo().Send<List<RaidRewardComtable>>(r =>
		{
			raidInfo.comTable = r;
		});
	}

	private IEnumerator CallRaidRankRewardApi()
	{
		return ApiRequestFactory.RaidRankList(raidInfo.raidRunningStatus.statusNum).Send<RaidRankRewardInfo>(r =>
		{
			raidInfo.raidRankReward = r;
		});
	}

	private IEnumerator Call1stPlayerInfoApi()
	{
		// The first entry of rankDataList is taken as the top player. Its id is cast to int, and
		// lockSell is cleared on every card in the fetched deck.
		return ApiRequestFactory.FriendInfo((int)raidInfo.raidRankReward.rankDataList[0].playerNum).Send<FriendSearch>(r =>
		{
			raidInfo.firstPlayerInfo = r;

			if (raidInfo.firstPlayerInfo != null && raidInfo.firstPlayerInfo.deckInfo != null)
			{
				raidInfo.firstPlayerInfo.deckInfo.ForEach(m => { m.lockSell = 0; });
			}
		});
	}

	private IEnumerator CallLastAttackPlayerInfoApi()
	{
		return ApiRequestFactory.FriendInfo((int)raidInfo.raidRankReward.lastPlayerNum).Send<FriendSearch>(r =>
		{
			raidInfo.lastAttakPlayerInfo = r;

			if (raidInfo.lastAttakPlayerInfo != null && raidInfo.lastAttakPlayerInfo.deckInfo != null)
			{
				raidInfo.lastAttakPlayerInfo.deckInfo.ForEach(m => { m.lockSell = 0; });
			}
		});
	}

	/// <summary>
	/// Codes 6001 to 6008 show a fixed message key, 6009 to 6013 show the server's message, and 500
	/// shows nothing. All of these return true; any other code returns false.
	/// </summary>
	private bool ErrorHandler(int code, string msg)
	{
		switch (code)
		{
			case 6001:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "TIMEOUT_EXPIRED", null);
				return true;

			case 6002:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_DAMAGE", null);
				return true;

			case 6003:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_DAMAGE", null);
				return true;

			case 6004:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_UPDATE_EXPIRE", null);
				return true;

			case 6005:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_PARAMETER", null);
				return true;

			case 6006:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_CHECKSUM", null);
				return true;

			case 6007:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_OVERTIME_ACCOUNTS", null);
				return true;

			case 6008:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FAIL_INVALID_HISTORY_NUM", null);
				return true;

			case 6009:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
				return true;

			case 6010:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
				return true;

			case 6011:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
				return true;

			case 6012:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
				return true;

			case 6013:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
				return true;

			case 500:
				return true;
		}

		return false;
	}

	/// <summary>
	/// Called by the remain timer when its countdown reaches zero. It acts only while the status is
	/// RUNNING, changing it locally to ACCOUNTS so the accounting title shows.
	/// </summary>
	public void RaidTimeOver()
	{
		if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.RUNNING)
		{
			raidInfo.raidRunningStatus.raidStatus = RaidStatus.ACCOUNTS;
			raidState = RaidState.BOSS_KILLED;
		}
	}

	private void DamageSumButtonClick()
	{
		raidDamageSumPanel.gameObject.SetActive(true);
	}

	private void DamageSumPanelOff()
	{
		raidDamageSumPanel.gameObject.SetActive(false);
	}

	private void RewardButtonClick()
	{
		// The reward panel opens only while the damage-sum overlay is hidden.
		if (!raidDamageSumPanel.gameObject.activeSelf)
		{
			SceneManager.ShowPanel("RaidRewardPanel", raidInfo);
		}
	}

	private void CombatButtonClick()
	{
		SceneManager.ShowPanel("RaidCombatReadyPanel");
	}

	/// <summary>
	/// Moves the last-attack reward 166 units down while the monster skill title is shown, and back
	/// to the origin when it hides.
	/// </summary>
	public void LastAttackUIMove(bool moveDown)
	{
		if (moveDown)
		{
			lastAttackRewardObject.transform.localPosition = new Vector3(0, -166, 0);
		}
		else
		{
			lastAttackRewardObject.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	/// <summary>
	/// The fee is payNepList[paidTryCount], clamped to the last entry. With list [10, 20, 30],
	/// paidTryCount 1 gives 20 and paidTryCount 5 gives 30. When each countdown ends, its callback
	/// swaps to the no-price view.
	/// </summary>
	private void SetCombatReadyButton(float remainTime)
	{
		if (remainTime > 0)
		{
			playFeeNepLabel.text = (raidInfo.paidTryCount < raidInfo.payNepList.Count ? raidInfo.payNepList[raidInfo.paidTryCount] : raidInfo.payNepList[raidInfo.payNepList.Count - 1]).ToString();
			combatReadyNepPrice.GetComponent<LeftTimeCounter>().Init(remainTime, null, () =>
			{
				combatReadyNepPrice.SetActive(false);
				combatReadyNoNepPrice.SetActive(true);
			});

			vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID, Constant.clientVIPInformation, 0);
			raidCombatReadyPanel.vipBenefitCounter.SetVipBenefit(VIP_GIFT_TYPE.VIP_GIFT_FREE_RAID, Constant.clientVIPInformation, 0);

			combatReadyNepPrice.SetActive(true);
			combatReadyNoNepPrice.SetActive(false);
			raidCombatReadyPanel.nepPrice.SetActive(true);
			raidCombatReadyPanel.noNepPrice.SetActive(false);

			raidCombatReadyPanel.nepPrice.GetComponent<LeftTimeCounter>().Init(remainTime, null, () =>
			{
				raidCombatReadyPanel.nepPrice.SetActive(false);
				raidCombatReadyPanel.noNepPrice.SetActive(true);
			});
		}
		else
		{
			vipBenefitCounter.gameObject.SetActive(false);
			raidCombatReadyPanel.vipBenefitCounter.gameObject.SetActive(false);

			combatReadyNepPrice.SetActive(false);
			combatReadyNoNepPrice.SetActive(true);
			raidCombatReadyPanel.nepPrice.SetActive(false);
			raidCombatReadyPanel.noNepPrice.SetActive(true);
		}
	}
}
