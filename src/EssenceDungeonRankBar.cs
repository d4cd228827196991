/*
 * Displays one ranking row from an EssenceDungeonRankInfo. Assigning RankInfo fills each wired
 * label and shows the row, or hides it when set to null. Rows start inactive in Awake and appear
 * only through that setter. The player's own row, matched by nickname, gets a highlight color.
 */
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;
using System;
using UnityEngine;


public class EssenceDungeonRankBar : MonoBehaviour
{
	public class EssenceDungeonRankInfo
	{
		public int rank;
		public float rankPercent;
		public string nickname;
		public Zenrilin.Model.RankType myRankType;
		public int score;
		public short level;
		public double timeInSecond;
		
		public int playerNo;
		public int reviveCount;
	};

	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UILabel levelLabel;
	public UILabel timeLabel;
	public UILabel starLabel;
	Color mycolor = new Color(233f / 255f, 117f / 255f, 244f / 255f, 255f);
	
	/// <summary>
	/// Index 0 is the scale for plain ranks, index 1 the narrower one for percent ranks.
	/// </summary>
	Vector3[] percentScales = new Vector3[] { new Vector3(30.0f, 30.0f, 1.0f), new Vector3(20.0f, 30.0f, 1.0f) };

	private EssenceDungeonRankInfo rankInfo;
	
	//----------------------------------------------------------------------
	// Properties
	//----------------------------------------------------------------------
	
	public EssenceDungeonRankInfo RankInfo {
		get { return this.rankInfo; }
		set {
			this.rankInfo = value;
			
			this.Initialize();
		}
	}

	//----------------------------------------------------------------------
	// Methods
	//----------------------------------------------------------------------
	
	private void Initialize()
	{
		if (this.rankInfo != null) {
			if (this.rankLabel != null) {
				
				if(rankInfo.myRankType == RankType.PERCENT)
				{
					// A score of 0 or less shows "-" in place of any rank; percent ranks get a %
					// suffix.
					this.rankLabel.text = this.rankInfo.score <= 0 ? "-" : this.rankInfo.rank.ToString() + "%";
					this.rankLabel.transform.localScale = this.percentScales[1];
				}
				else
				{
					this.rankLabel.text = this.rankInfo.score <= 0 ? "-" : this.rankInfo.rank.ToString();
					this.rankLabel.transform.localScale = this.percentScales[0];
				}
				
			}
			if (this.nameLabel != null) {
				this.nameLabel.text = this.rankInfo.nickname;
			}
			if (this.scoreLabel != null) {
				this.scoreLabel.text = this.rankInfo.score <= 0 ? "-" : String.Format("{0:N0}", this.rankInfo.score);
			}
			if (this.levelLabel != null) {
				this.levelLabel.text = this.rankInfo.level <= 0 ? "-" : this.rankInfo.level.ToString();
			}
			if (this.timeLabel != null) {
				TimeSpan t = TimeSpan.FromSeconds(this.rankInfo.timeInSecond);
				// Shows whole minutes and seconds with two decimals; e.g. 125.5 s gives 2:05.50.
				this.timeLabel.text = this.rankInfo.timeInSecond <= 0 ? "-" : string.Format("{0:N0}:{1:00.00}", Mathf.FloorToInt((float)t.TotalMinutes), t.TotalSeconds % 60);
			}
			if (starLabel != null) {
				// Only revive counts from 1 to 5 set the star label; other values leave its
				// current text.
				if(rankInfo.reviveCount>0 && rankInfo.reviveCount < 6){
					starLabel.text = "[R"+rankInfo.reviveCount+":]";
				}
			}
			Player player = SessionUtil.FindPlayer();
			// The own-row match compares nicknames, not player numbers.
			if (player!=null && nameLabel != null && player.nickname == this.rankInfo.nickname) {
				this.nameLabel.color = mycolor;
			}
		}
		
		// A null RankInfo hides the row.
		this.gameObject.SetActive(this.rankInfo != null);
	}
	
	private void Awake()
	{
		this.gameObject.SetActive(false);
	}
}
