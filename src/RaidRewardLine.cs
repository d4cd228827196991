/*
 * Writes the active user count into every reward label; the other fields are untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;

public class RaidRewardLine : MonoBehaviour
{
	public UILabel rankLabel;
	public List<UILabel> rewardByRateLabel;
	public UILabel rewardCutLineLabel;
	public GameObject highlightHorizon;
	public List<TweenScale> focusHighLight;

	public void Init(RaidInfo info)
	{
		foreach (UILabel nepLabel in rewardByRateLabel)
		{
			nepLabel.text = info.activeUserCount.ToString();
		}
	}
}
