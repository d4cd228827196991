using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The results of a gacha draw: a card for each monster or bait won, the mileage left to the next
/// sure draw, and "buy again" (OnBuyAgainProduct gets the product drawn).
/// </summary>
public class ResultScene : MonoBehaviour
{
	public GameObject resultGrid;
	public GameObject monsterCardPrefab;
	public GameObject baitCardPrefab;
	public UILabel mileageLabel;
	public GameObject buyAgainButton;

	public Action<object> OnBuyAgainProduct;

	public List<GatcharResult> Results { get; private set; }
	object product;

	public IEnumerator Show(List<GatcharResult> results, int remainMileage, bool skipped, object drawnProduct)
	{
		Results = results;
		product = drawnProduct;
		gameObject.SetActive(true);
		foreach (GatcharResult result in results)
		{
			if (result.IsMonster)
				NGUITools.AddChild(resultGrid, monsterCardPrefab).GetComponent<MonsterCard>().Monster = result.resultMonster;
			else if (result.IsBait)
				NGUITools.AddChild(resultGrid, baitCardPrefab).GetComponent<BaitCard>().Bait = result.resultBait;
			if (!skipped)
				yield return new WaitForSeconds(0.1f);
		}
		resultGrid.GetComponent<UIGrid>().Reposition();
		mileageLabel.gameObject.SetActive(remainMileage >= 0);
		mileageLabel.text = remainMileage.ToString();
		buyAgainButton.SetActive(drawnProduct != null);
	}

	/// <summary>The machine's screen fades out before the results come.</summary>
	public IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(0.3f);
	}

	public void Reset()
	{
		foreach (Transform card in resultGrid.transform)
			Destroy(card.gameObject);
		Results = null;
		gameObject.SetActive(false);
	}

	void OnClickBuyAgain()
	{
		if (OnBuyAgainProduct != null)
			OnBuyAgainProduct(product);
	}
}
