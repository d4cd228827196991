/*
 * Counts down the raid time and the monster-skill time. Each counter subtracts real time elapsed
 * since Init from the seconds the server reported. When the raid clock reaches zero, it hides the
 * skill title, moves the reward UI back and calls the manager's RaidTimeOver once. The countdown
 * runs only for a RUNNING raid that has been through Init, and Stop halts all updates.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidReadyRemainTimer : MonoBehaviour
{
	RaidInfo raidInfo;
	RaidReadyManager raidReadyManager;

	public UILabel timeLabel;
	public float skillCurrentTime = 0f;
	string second;

	public GameObject monsterSkillTitle;
	public UILabel skillRemainTimeLabel;
	public UILabel userCountLabel;

	float startTime;
	float originLeftTime;
	float leftTime;
	int leftTimeInt;

	float skillStartTime;
	float skillOriginLeftTime;
	float skillLeftTime;
	int skillLeftTimeInt;

	bool raidEnd = false;
	bool stop = false;

	public void Init(RaidInfo info, RaidReadyManager manager)
	{
		raidInfo = info;
		raidReadyManager = manager;
		second = Localization.Localize("SECOND");
		startTime = Time.realtimeSinceStartup;

		if (raidInfo.raidRunningStatus.raidStatus == RaidStatus.RUNNING)
		{
			// Time is shown as hours, minutes and seconds: 3725 seconds gives "- 01:02:05" plus
			// the localized SECOND text.
			leftTime = originLeftTime = raidInfo.leftSeconds;
			leftTimeInt = Mathf.FloorToInt(leftTime);
			timeLabel.text = "- " + (leftTimeInt / 3600).ToString("D2") + ":" + ((leftTimeInt % 3600) / 60).ToString("D2") + ":" + (leftTimeInt % 60).ToString("D2") + second;
			// The skill countdown is shown only while fewer players have joined than demanded, the
			// skill is active and it has time left.
			if (info.nowJoinCount < info.demandJoinCount && raidInfo.activeSkill && raidInfo.raidActiveSkill.leftSeconds > 0)
			{
				userCountLabel.text = info.nowJoinCount.ToString("N0") + "/" + info.demandJoinCount.ToString("N0");

				skillStartTime = Time.realtimeSinceStartup;
				skillLeftTime = skillOriginLeftTime = raidInfo.raidActiveSkill.leftSeconds;
				skillLeftTimeInt = Mathf.FloorToInt(skillLeftTime);
				skillRemainTimeLabel.text = "- " + (skillLeftTimeInt / 3600).ToString("D2") + ":" + ((skillLeftTimeInt % 3600) / 60).ToString("D2") + ":" + (skillLeftTimeInt % 60).ToString("D2") + second;
				monsterSkillTitle.SetActive(true);
				raidReadyManager.LastAttackUIMove(true);
			}
		}
	}

	void Update()
	{
		if (!stop && raidInfo != null && !raidEnd)
		{
			leftTime = originLeftTime - Time.realtimeSinceStartup + startTime;
			// The label is rebuilt only when the whole-second value changes, not on every frame.
			if (Mathf.FloorToInt(leftTime) != leftTimeInt)
			{
				leftTimeInt = Mathf.FloorToInt(leftTime);
				timeLabel.text = "- " + (leftTimeInt / 3600).ToString("D2") + ":" + ((leftTimeInt % 3600) / 60).ToString("D2") + ":" + (leftTimeInt % 60).ToString("D2") + second;

				// Setting raidEnd stops every later update, so RaidTimeOver is called once.
				if (leftTimeInt <= 0)
				{
					timeLabel.text = "- 00:00:00" + second;
					monsterSkillTitle.SetActive(false);
					raidReadyManager.LastAttackUIMove(false);
					raidEnd = true;
					raidReadyManager.RaidTimeOver();
				}
			}

			// skillLeftTime stays 0 when Init skipped the skill branch, so the skill is never
			// counted down. Once the skill time reaches zero, this block stops running.
			if (raidInfo.nowJoinCount < raidInfo.demandJoinCount && raidInfo.activeSkill && skillLeftTime > 0)
			{
				skillLeftTime = skillOriginLeftTime - Time.realtimeSinceStartup + skillStartTime;
				skillLeftTimeInt = Mathf.FloorToInt(skillLeftTime);
				skillRemainTimeLabel.text = "- " + (skillLeftTimeInt / 3600).ToString("D2") + ":" + ((skillLeftTimeInt % 3600) / 60).ToString("D2") + ":" + (skillLeftTimeInt % 60).ToString("D2") + second;

				if (skillLeftTimeInt <= 0)
				{
					monsterSkillTitle.SetActive(false);
					raidReadyManager.LastAttackUIMove(false);
				}
			}
		}
	}

	/// <summary>
	/// Halts both countdowns; nothing here resets the flag.
	/// </summary>
	public void Stop()
	{
		stop = true;
	}
}
