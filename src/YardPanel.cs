using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

/// <summary>
/// The yard ("yard"): four yards that produce while the player is away, tune, essence and gacha
/// points from the monsters put to work in them (within the yard's deck cost), and a lure in the
/// bait yard. Each row shows what its yard holds, ticking each second with YardInfo.Update. The
/// chosen yard (OnClickTune ... OnClickBait) takes its workers from the monster picker
/// (OnClickDeck) and is gathered (OnClickGather); the bait yard takes a lure from its list
/// (OnClickBaitList, then a card) or stops it (OnClickCancelBait). The tier-up (OnClickTierUp)
/// raises what the yards hold, and the yard gacha (OnClickGacha, free when freeGatchar, else
/// gatcharFee) draws a buff. Opened in the tutorial ("tutorial"), the yard step plays over it.
/// </summary>
public class YardPanel : PanelBase
{
	/// <summary>A yard's row: what it holds of what it can, its rate, its workers' cost and names.</summary>
	public class Row : MonoBehaviour
	{
		public UILabel production;
		public UILabel productivity;
		public UILabel deckCost;
		public UILabel monsters;
	}

	public Row tuneYard;
	public Row essenceYard;
	public Row gatcharPointYard;
	public Row baitYard;
	public UILabel selectedLabel;
	public UILabel buffLabel;
	public UILabel gachaLabel;
	public UIGrid baitGrid;
	public GameObject baitCardPrefab;

	YardInfo yard;
	YardType selected = YardType.TUNE;
	float tick;

	public override void Show(params object[] param)
	{
		base.Show(param);
		Select(YardType.TUNE);
		SceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.GetYardMain(), SetYard);
		if (param.Length > 0 && "tutorial".Equals(param[0]))
		{
			Tutorial_03_Yard tutorial = NGUITools.AddChild(transform.parent.gameObject, Resources.Load<GameObject>("Tutorial/Tutorial_03_Yard")).GetComponent<Tutorial_03_Yard>();
			tutorial.OnClickTutorial += OnClickTutorial;
			tutorial.Play();
		}
	}

	/// <summary>The picker hands back the chosen yard's workers.</summary>
	public override void Restore(object param = null)
	{
		base.Restore(param);
		List<Monster> workers = param as List<Monster>;
		if (workers == null || yard == null)
			return;
		int cost = 0;
		workers.ForEach(m => cost += m.deckCost);
		if (selected != YardType.BAIT && cost > Detail(selected).maxDeckCost)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "YARD_OVER_DECK_COST", null, null);
			return;
		}
		UpdateYardDeckData data = new UpdateYardDeckData { yardType = selected, playerMonsterNums = workers.ConvertAll(m => m.playerMonsterNum), baitNum = yard.baitYard.baitNum };
		if (selected == YardType.BAIT)
			SceneManager.InventoryData.UpdateBaitYardDeck(data, SetYard);
		else
			SceneManager.InventoryData.UpdateYardDeck(data, SetYard);
	}

	void Update()
	{
		if (yard == null)
			return;
		tick += Time.deltaTime;
		if (tick < 1f)
			return;
		yard.Update((int)tick);
		tick -= (int)tick;
		Refresh();
	}

	void SetYard(YardInfo info)
	{
		yard = info;
		tick = 0f;
		Refresh();
	}

	YardDetail Detail(YardType type)
	{
		switch (type)
		{
			case YardType.ESSENCE: return yard.essenceYard;
			case YardType.GATCHAR_POINT: return yard.gatcharPointYard;
			default: return yard.tuneYard;
		}
	}

	static string Names(List<Monster> monsters)
	{
		return monsters == null ? string.Empty : string.Join(", ", monsters.ConvertAll(m => m.monsterName).ToArray());
	}

	void Show(Row row, YardDetail detail)
	{
		int cost = 0;
		if (detail.deckMonsters != null)
			detail.deckMonsters.ForEach(m => cost += m.deckCost);
		row.production.text = string.Format("{0:N0}/{1:N0}", Math.Floor(detail.currentProduction), detail.maxProduction);
		row.productivity.text = string.Format("{0:0.##}/s", detail.productivityPerSec + detail.productivityPerSecBuffed + detail.productivityPerSecSkilled);
		row.deckCost.text = cost + "/" + detail.maxDeckCost;
		row.monsters.text = Names(detail.deckMonsters);
	}

	void Refresh()
	{
		if (yard == null)
			return;
		Show(tuneYard, yard.tuneYard);
		Show(essenceYard, yard.essenceYard);
		Show(gatcharPointYard, yard.gatcharPointYard);
		BaitYardDetail bait = yard.baitYard;
		baitYard.production.text = string.Format("{0:N0}/{1:N0}", Math.Floor(bait.currentProduction), bait.maxProduction);
		baitYard.productivity.text = Localization.Localize("YARD_BAIT_" + bait.baitProductState);
		baitYard.deckCost.text = bait.IsProducting ? bait.baitName : string.Empty;
		baitYard.monsters.text = Names(bait.deckMonsters);
		buffLabel.text = yard.yardBuff == null ? string.Empty : yard.yardBuff.buffName + " " + yard.buffRemainSec + "s";
		gachaLabel.text = yard.freeGatchar ? Localization.Localize("YARD_GATCHAR_FREE") : yard.gatcharFee.ToString();
	}

	void Select(YardType type)
	{
		selected = type;
		selectedLabel.text = Localization.Localize("YARD_" + type);
	}

	void OnClickTune() { Select(YardType.TUNE); }
	void OnClickEssence() { Select(YardType.ESSENCE); }
	void OnClickGatcharPoint() { Select(YardType.GATCHAR_POINT); }
	void OnClickBait() { Select(YardType.BAIT); }

	/// <summary>The chosen yard's workers, from the monsters in no combat deck.</summary>
	void OnClickDeck()
	{
		if (yard == null)
			return;
		List<Monster> workers = selected == YardType.BAIT ? yard.baitYard.deckMonsters : Detail(selected).deckMonsters;
		SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.YARD_DECK_SELECT, new MonsterInventoryParams { selected = workers });
	}

	/// <summary>What the chosen yard produced goes to the player.</summary>
	void OnClickGather()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.GatherYard(selected), SetYard);
	}

	void OnClickTierUp()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.YardTierUp(), SetYard);
	}

	void OnClickGacha()
	{
		if (yard == null || !yard.gatcharAvailable)
			return;
		SceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.YardGacha(yard.freeGatchar), info =>
		{
			SetYard(info);
			if (info.yardGatcharResult != null)
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, info.yardGatcharResult.buffName, null, null);
		});
	}

	/// <summary>The lures the bait yard can produce, each a card; a tap on one starts it.</summary>
	void OnClickBaitList()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<List<YardBait>>(ApiRequestFactory.GetYardBaits(0, 0), baits =>
		{
			foreach (Transform child in baitGrid.transform)
				Destroy(child.gameObject);
			foreach (YardBait bait in baits)
			{
				BaitCard card = NGUITools.AddChild(baitGrid.gameObject, baitCardPrefab).GetComponent<BaitCard>();
				card.gameObject.name = "yardBait" + bait.baitNum;
				card.gameObject.SetActive(true);
				card.YardBait = bait;
				card.ClickAction = OnClickYardBait;
			}
			baitGrid.Reposition();
		});
	}

	void OnClickYardBait(BaitCard card)
	{
		UpdateYardDeckData data = new UpdateYardDeckData { yardType = YardType.BAIT, playerMonsterNums = (yard.baitYard.deckMonsters ?? new List<Monster>()).ConvertAll(m => m.playerMonsterNum), baitNum = card.YardBait.baitNum };
		SceneManager.InventoryData.UpdateBaitYardDeck(data, SetYard);
	}

	void OnClickCancelBait()
	{
		SceneManager.Popup("LoadingPopup").ShowProgress<YardInfo>(ApiRequestFactory.CancelBait(), SetYard);
	}

	/// <summary>The yard tutorial's steps: the tune yard's workers, the essence yard, a gather.</summary>
	void OnClickTutorial(GameObject sender, string param)
	{
		switch (param)
		{
			case "card":
				Select(YardType.TUNE);
				OnClickDeck();
				break;
			case "essence":
				Select(YardType.ESSENCE);
				break;
			case "gather":
				OnClickGather();
				break;
		}
	}
}
