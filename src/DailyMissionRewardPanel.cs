using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The daily missions' rewards ("DailyMissionRewardPanel", param[0]: the DailyMissionResult the
/// mission screen holds): the mission grade's rewards as cards, the ones its points reached lit.
/// </summary>
public class DailyMissionRewardPanel : PanelBase
{
	public UILabel gradeLabel;
	public UIGrid grid;
	public GameObject rewardCardPrefab;

	readonly List<DailyMissionRewardCard> cards = new List<DailyMissionRewardCard>();

	public override void Show(params object[] param)
	{
		DailyMissionResult result = param.Length > 0 ? param[0] as DailyMissionResult : null;
		cards.ForEach(c => Destroy(c.gameObject));
		cards.Clear();
		if (result != null && result.currentGradeRewards != null)
		{
			gradeLabel.text = result.missionGrade.ToString();
			foreach (DailyMissionReward reward in result.currentGradeRewards)
			{
				DailyMissionRewardCard card = NGUITools.AddChild(grid.gameObject, rewardCardPrefab).GetComponent<DailyMissionRewardCard>();
				card.gameObject.SetActive(true);
				card.dailyMissionReward = reward;
				cards.Add(card);
			}
			grid.Reposition();
		}
		base.Show();
	}
}
