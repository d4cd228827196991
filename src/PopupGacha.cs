/*
 * Result popup for a gacha draw. Show stores the OK and cancel callbacks and starts AnimateEgg.
 * That coroutine rebuilds the capsule grid with one capsule per result, popping them in one by
 * one, then unpacks each and flashes "FeelGood" for R4 or R5 monsters. Afterwards it enables
 * centering, so a centred capsule reports to ShowPanel, which switches between the bait and
 * monster info panels and updates the "n/total" counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;

public class PopupGacha : CommonPopup
{
	public GameObject capsulePrefab;
	
	public GameObject capsuleGrid;
	
	public GameObject capsuleCounterLayer;
	public UILabel capsuleCounterLabel;
	
	public UIImageButton okButton;
	
	public BottomBaitInfoPanel baitInfoPanel;
	public BottomMonsterInfoPanel monsterInfoPanel;

    private bool panelEnabled;
	
	public void Show(List<GatcharResult> gachaResultList, System.Action okAction = null, System.Action cancelAction = null)
	{
		this.okAction = okAction;
		this.cancelAction = cancelAction;
		
		gameObject.SetActive(true);
		
		StartCoroutine(AnimateEgg(gachaResultList));
    }
	
	public IEnumerator AnimateEgg(List<GatcharResult> gachaResultList)
	{
        okButton.gameObject.SetActive(false);

		// Remove all capsule
		for (int i = capsuleGrid.transform.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(capsuleGrid.transform.GetChild(i).gameObject);
		}

        if (capsulePrefab == null || capsuleGrid == null)
        {
            yield break;
        }
		
		// Dragging stays off while capsules pop and unpack, and is re-enabled once all are shown.
		transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = false;
		
       UIGrid grid = capsuleGrid.GetComponent<UIGrid>();

        List<GachaCapsule> capsules = new List<GachaCapsule>();
		
		int count = 0;

		foreach (GatcharResult result in gachaResultList)
        {
            GameObject go = NGUITools.AddChild(capsuleGrid, capsulePrefab);

            GachaCapsule capsule = go.GetComponent<GachaCapsule>();
            capsule.GatcharResult = result;
            capsule.CapsuleCount = gachaResultList.Count;
			// Numbering is 1-based, so three results label as 1/3, 2/3 and 3/3.
			capsule.CapsuleNo = ++count;

            capsules.Add(capsule);

            grid.Reposition();
			
			capsule.Center();
			yield return StartCoroutine(capsule.Pop());
        }
		
		// Reads capsules[0], so gachaResultList must hold at least one result.
		capsules[0].Center();
		
		yield return new WaitForSeconds(1F);
		
		// unpack eggs
		LeftPopup popup = transform.FindChild("LeftPopup").GetComponent<LeftPopup>();
		
        foreach (GachaCapsule capsule in capsules)
		{
			if (capsule.GatcharResult.IsMonster)
			{
				// Only R4 and R5 monsters trigger the popup; it is hidden again after each
				// capsule's unpack.
				if (capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R4 || capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R5)
				{
					popup.Pop("FeelGood");
				}
			}
			capsule.Center();
			
			yield return new WaitForSeconds(0.3F);
			yield return StartCoroutine(capsule.Unpack());
			
			popup.Hide("FeelGood");
		}	
		
		capsules[0].Center();
		
		// The pause grows with capsule count, e.g. 10 capsules wait 1 s.
		yield return new WaitForSeconds(capsules.Count * 0.1F);
		
		foreach (GachaCapsule capsule in capsules)
		{
			capsule.Enable();
            capsule.GetComponent<CenterZoom>().enabled = true;
			capsule.GetComponent<CenterZoom>().onCenter = ShowPanel;
		}
		
		// Show Counter
		NGUITools.SetActive(capsuleCounterLayer, true);
		
        this.transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = true;
		
		panelEnabled = true;
		
		ShowPanel(capsules[0].gameObject);

        okButton.gameObject.SetActive(true);
    }
	
	public void ShowPanel(GameObject obj)
	{		
		// panelEnabled is set only at the end of AnimateEgg, so centre callbacks made earlier are
		// ignored.
		if (obj != null && panelEnabled)
		{
			GachaCapsule capsule = obj.GetComponent<GachaCapsule>();
			GatcharResult result = capsule.GatcharResult;
			
			if (result.IsBait)
			{
				baitInfoPanel.Show(result.resultBait);
				monsterInfoPanel.Hide();
			}
			else if (result.IsMonster)
			{
				monsterInfoPanel.Show(result.resultMonster);
				baitInfoPanel.Hide();
			}
			else
			{
				// A result that is neither bait nor monster hides both panels but still updates
				// the counter.
				HidePanel();
			}
			
			capsuleCounterLabel.text = string.Format("{0}/{1}", capsule.CapsuleNo, capsule.CapsuleCount);
		}
	}
	
	public void HidePanel()
	{
		baitInfoPanel.Hide();
		monsterInfoPanel.Hide();
	}
	
	private void OnClickCloseButton()
	{
		// The OK callback runs after the popup is hidden.
		ForceHide();
		
		if (okAction != null)
		{
			okAction();
		}
	}
}
