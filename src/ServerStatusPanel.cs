/*
 * The server selection screen. Show clears the chosen host, sorts the server list so that new
 * servers come first, and builds one bar per server. Picking a bar enables OK. OK stores the host
 * and runs the login coroutine, and the login result decides which panel opens next. A successful
 * login saves the host, and the saved host is cleared again if the server refuses new characters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using UnityEngine;
using Zenrilin.Util;

public class ServerStatusPanel : PanelBase
{
    public GameObject selectServerBarPrefab;
    public UIGrid grid;
    public UIDraggablePanel dragPanel;
    public UIImageButton okButton;

    ServerInformation selectedServer;

    public override void Show(params object[] param)
    {
        base.Show(param);
        // The back action returns to the method-selection panel.
        SceneManager.HeaderPanel.BackAction = () => { 
			SceneManager.ShowPanel("Panel2_SelectMethod");
        };

        // Cleared on each Show so that no host counts as selected until OK is pressed.
        Constant.selectedServerHost = null;

        ClearBars();
        okButton.isEnabled = false;
        if (Constant.serverList != null)
        {
            // List.Sort is not stable, so servers in the same group can change order between
            // shows.
            Constant.serverList.Sort(ServerListSorter);

            foreach (ServerInformation server in Constant.serverList)
            {
                var serverBar = NGUITools.AddChild(grid.gameObject, selectServerBarPrefab).GetComponent<ServerStatusBar>();
                serverBar.SetServer(server);
                serverBar.OnClickServer = OnClickServer;
            }
            grid.repositionNow = true;
        }
    }


    /// <summary>
    /// Only splits servers into new ones, at most 14 days old, and older ones, with the new ones
    /// first; two servers in the same group compare as equal. Example: a 2-day and a 30-day server
    /// give -1.
    /// </summary>
    int ServerListSorter(ServerInformation x, ServerInformation y)
    {
        var dtx = FunctionUtil.JavaTimeStampToDateTime(x.createDtm);
        var dty = FunctionUtil.JavaTimeStampToDateTime(y.createDtm);

        TimeSpan tpX = DateTime.Now - dtx;
        TimeSpan tpY = DateTime.Now - dty;

        bool isNewX = (tpX.TotalDays <= 14);
        bool isNewY = (tpY.TotalDays <= 14);

        if (isNewX && !isNewY)
        {
            return -1;
        }
        else if (!isNewX && isNewY)
        {
            return 1;
        }

        return 0;
    }

    void ClearBars()
    {
        ServerStatusBar [] bars = grid.gameObject.GetComponentsInChildren<ServerStatusBar>(true);

        foreach (var bar in bars)
        {
            GameObject.Destroy(bar.gameObject);
        }
    }

    void OnClickServer(ServerInformation server)
    {
        selectedServer = server;
        okButton.isEnabled = (selectedServer != null);
    }

    void OnClickOK()
    {
        // Disabled at once so that a second press cannot start another login. The failure handler
        // and the disabled-server case enable it again.
        okButton.isEnabled = false;
        if (selectedServer == null)
        {
            return;
        }

        Constant.selectedServerHost = selectedServer.host;
        StartCoroutine(ConnectServer());
    }


    IEnumerator ConnectServer()
    {
        yield return StartCoroutine(SceneManager.LoginManager.UpdateMN());
        // UpdateMN finishes before Login starts. The channel ID comes from the IAP object when it
        // exists and is "0" otherwise.
        yield return StartCoroutine(SceneManager.LoginManager.Login(Constant.naverPlayer, (global::SceneManager.Instance != null && global::SceneManager.Instance.iapObject != null) ? SceneManager.iapObject.GetIfengChannelID().ToString() : "0", onLoginSuccess, onLoginFail));
    }

    void onLoginSuccess(Zenrilin.Model.UserStatus status)
    {
        // The host is saved under SavedServer before the status is checked, so it is also kept for
        // blocked or terms-pending logins.
        PlayerPrefs.SetString("SavedServer", selectedServer.host);
        PlayerPrefs.Save();

        switch (status)
        {
        case Zenrilin.Model.UserStatus.NEED_TERM_AGREEMENT:
            SceneManager.ShowPanel("Panel6_Terms&Conditions");
            break;
        case Zenrilin.Model.UserStatus.NOT_CREATE_PLAYER:
            // A server that disables character creation cannot take a new player, so the saved
            // host is wiped and OK is enabled again so that another server can be picked.
            if (selectedServer.disableChar)
            {
                Constant.selectedServerHost = null;
                PlayerPrefs.SetString("SavedServer", string.Empty);
                PlayerPrefs.Save();
                okButton.isEnabled = true;
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SERVER_DISABLED", null);
            }
            else
            {
                SceneManager.ShowPanel("Panel7_InputCharacter");
            }
            break;
        case Zenrilin.Model.UserStatus.NORMAL:
            SceneManager.ShowPanel("Panel9_PopupNotice");
            break;
        case Zenrilin.Model.UserStatus.BLOCK:
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED");
            break;
        case Zenrilin.Model.UserStatus.SERVER_NOT_SELECTED:
            SceneManager.ShowPanel("Panel11_SelectServer");
            break;
        }
    }

    // 로긴 오류시 //
    void onLoginFail(int returnCode)
    {
        // Enables OK again so the user can retry. Return code 1500 opens the terms panel and 2005
        // shows the deleted-user popup; any other code shows nothing here.
        okButton.isEnabled = true;
        switch (returnCode)
        {
            case 1500:
                SceneManager.ShowPanel("Panel6_Terms&Conditions");
                break;
            case 2005:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DELETED_USER");
                break;
        }
    }
}
