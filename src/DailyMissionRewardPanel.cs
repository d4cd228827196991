using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The daily missions' rewards ("DailyMissionRewardPanel", param[0]: the DailyMissionResult the
/// mission screen holds): a grade's rewards as cards from the server's reward list, the ones taken
/// lit; the grades beside it where the list says they have rewards, and a reward of the player's
/// grade that its points reach taken by its card.
/// </summary>
public class DailyMissionRewardPanel : PanelBase
{
	public UILabel gradeLabel;
	public UIGrid grid;
	public GameObject rewardCardPrefab;
	public GameObject prevButton;
	public GameObject nextButton;

	readonly List<DailyMissionRewardCard> cards = new List<DailyMissionRewardCard>();
	short playerGrade;
	DailyMissionRewardResult shown;

	public override void Show(params object[] param)
	{
		base.Show();
		DailyMissionResult result = param.Length > 0 ? param[0] as DailyMissionResult : null;
		if (result != null)
		{
			playerGrade = result.missionGrade;
			StartCoroutine(Load(ApiRequestFactory.DailyMissionRewardList(playerGrade)));
		}
	}

	/// <summary>A grade's rewards as the server answers (its list, or a reward taken), shown as cards.</summary>
	IEnumerator Load(ApiRequest request)
	{
		SceneManager.Popup("LoadingPopup").Show();
		yield return StartCoroutine(request.Send<DailyMissionRewardResult>(OnLoadRewards));
		SceneManager.Popup("LoadingPopup").Hide();
	}

	void OnLoadRewards(DailyMissionRewardResult result)
	{
		shown = result;
		cards.ForEach(c => Destroy(c.gameObject));
		cards.Clear();
		gradeLabel.text = result.missionGrade.ToString();
		foreach (DailyMissionReward reward in result.dailyMissionRewards)
		{
			DailyMissionRewardCard card = NGUITools.AddChild(grid.gameObject, rewardCardPrefab).GetComponent<DailyMissionRewardCard>();
			card.gameObject.SetActive(true);
			card.dailyMissionReward = reward;
			card.OnClickCard += OnClickCard;
			cards.Add(card);
		}
		grid.Reposition();
		NGUITools.SetActive(prevButton, result.prevGradeMission);
		NGUITools.SetActive(nextButton, result.nextGradeMission);
	}

	void OnClickPrev()
	{
		if (shown != null && shown.prevGradeMission)
			StartCoroutine(Load(ApiRequestFactory.DailyMissionRewardList(shown.missionGrade - 1)));
	}

	void OnClickNext()
	{
		if (shown != null && shown.nextGradeMission)
			StartCoroutine(Load(ApiRequestFactory.DailyMissionRewardList(shown.missionGrade + 1)));
	}

	/// <summary>A reward not yet taken, of the player's grade, that its points reach is taken.</summary>
	void OnClickCard(object sender, EventArgs e)
	{
		DailyMissionReward reward = (sender as DailyMissionRewardCard).dailyMissionReward;
		if (reward.reward || shown.missionGrade != playerGrade || reward.requiredPoint > shown.rewardPoint)
			return;
		StartCoroutine(Load(ApiRequestFactory.DailyMissionReward(reward.requiredPoint)));
	}
}
