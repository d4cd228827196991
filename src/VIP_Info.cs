/*
 * Builds the VIP benefits list. It waits until SceneManager exists, makes the header's back action
 * destroy this panel, and fetches VIP info when none is cached. It then sorts the gifts by level
 * and adds one VIP_Info_Contents row per gift to the grid. Each row is linked to the shared drag
 * panel, and the grid is asked to reposition once at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Zenrilin.Model;
using Zenrilin.Support;

public class VIP_Info : MonoBehaviour {

    public GameObject infoContentsPrefab;
    public UIGrid grid;
    public UIDraggablePanel dragPanel;

    public CommonHeader commonHeader;	

    //关闭界面
    void OnClickHide()
    {
        Destroy(gameObject);
    }

    IEnumerator Start()
    {
        GameObjectExtension.BringUp(gameObject, -400);
        
        // Polls at each frame end; the header wiring and data loading below wait on this.
        while (SceneManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        if (commonHeader)
        {
            commonHeader.BackAction = delegate ()
            {
               Destroy(gameObject);
           };
        }

        if (Constant.clientVIPInformation== null  || Constant.clientVIPInformation.vipGiftInfo == null)
        {
            // The fetch runs only when the cached info or its gift info is missing.
            yield return StartCoroutine(ClientVIPInformation.UpdateVIPInfo(false));
        }

        if (Constant.clientVIPInformation.vipGiftInfo != null &&
            Constant.clientVIPInformation.vipGiftInfo.vipGift != null &&
            Constant.clientVIPInformation.vipGiftInfo.vipGift.Count > 0)
        {
            var info = Constant.clientVIPInformation.vipGiftInfo;
            // Sorts ascending by vipLevel, in place on shared data, and returns 0 for equal
            // levels.
            info.vipGift.Sort(delegate (VipGift x, VipGift y)
            {
                return x.vipLevel > y.vipLevel ? 1 : (x.vipLevel < y.vipLevel ? -1 : 0);
            });

            foreach (VipGift gift in info.vipGift)
            {
                var infoPrefab = NGUITools.AddChild(grid.gameObject, infoContentsPrefab).GetComponent<VIP_Info_Contents>();
                if (infoPrefab)
                {
                    // Every row receives the same top-level vipLevel from the info, together with
                    // its own gift.
                    infoPrefab.SetVipInfo(info.vipLevel, gift);
                    var dragPanelContents = infoPrefab.GetComponent<UIMultiDragPanelContents>();
                    if (dragPanelContents)
                    {
                        dragPanelContents.secondDraggablePanel = dragPanel;
                    }
                    infoPrefab.gameObject.SetActive(true);
                }
            }
            // Reposition is requested once, after all rows have been added.
            grid.repositionNow = true;
        }
    }
}
