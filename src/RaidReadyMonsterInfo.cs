/*
 * Fills the monster's name, story and attack power from raidInfo, and draws remaining HP as
 * monsterHp minus damage plus healHp. The label clamps this to zero; the slider uses the raw
 * ratio.
 */
using UnityEngine;
using Zenrilin.Model;

public class RaidReadyMonsterInfo : MonoBehaviour
{
	public UISlider hpBar;
	public UILabel hpLabel;
	public UILabel monsterNameLabel;
	public UILabel monsterAttackPowerLabel;
	public UILabel monsterStoryLabel;

	public void Init(RaidInfo info)
	{
		monsterNameLabel.text = info.raidMonster.monsterName;
		monsterStoryLabel.text = info.raidMonster.monsterStory;
		monsterAttackPowerLabel.text = info.raidRunningStatus.monsterAp.ToString("N0");
		// With monsterHp 1000, damage 1200 and healHp 100, the label reads "0" then the
		// grey-tagged "/ 1,000", while the slider gets -100/1000 = -0.1.
		hpLabel.text = (info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp < 0 ? 0 : info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp).ToString("N0") + "[cccccc] / " + info.raidRunningStatus.monsterHp.ToString("N0");
		hpBar.sliderValue = (float)(info.raidRunningStatus.monsterHp - info.raidRunningStatus.damage + info.raidRunningStatus.healHp) / (float)info.raidRunningStatus.monsterHp;
	}
}
