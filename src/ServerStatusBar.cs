/*
 * One selectable row in the server list. SetServer fills in the name, shows a new marker for
 * servers created within 14 days, and sets a localized, colored congestion label. Clicking the row
 * checks its radio-style checkbox and passes the server to OnClickServer.
 */
using UnityEngine;
using Zenrilin.Util;
using System;
using System.Collections.Generic;
using Zenrilin.Support;

public class ServerStatusBar : MonoBehaviour
{
    public GameObject newLabelObject;
    public UILabel serverNameLabel;
    public UICheckbox checkbox;
    public UILabel serverCrowedLabel;

    public System.Action<ServerInformation> OnClickServer;

    ServerInformation serverInformation;

    public void SetServer(ServerInformation server)
    {
        serverInformation = server;
        serverNameLabel.text = serverInformation.name;

        // The marker shows while the server is at most 14 days old: a server 3 days old is new,
        // one 20 days old is not.
        var tick = FunctionUtil.JavaTimeStampToDateTime(serverInformation.createDtm);
        TimeSpan tp = DateTime.Now - tick;
        newLabelObject.SetActive(tp.TotalDays <= 14);

        // The defaults are the NORMAL text with the CROWED color. Each check below replaces both
        // only when serverCongestion equals that status name exactly, so an unknown value keeps
        // the defaults. Example: "SPARSE" gives the key SERVER_SPARSE in green.
        var serverStatus = ServerInformation.ServerStatus.CROWED;
        var statusString = ServerInformation.ServerStatus.NORMAL.ToString();
        Color labelColor = colorTable[serverStatus];

        serverStatus = ServerInformation.ServerStatus.CROWED;
        if (serverInformation.serverCongestion == serverStatus.ToString())
        {
            statusString = serverStatus.ToString();
            labelColor = colorTable[serverStatus];
        }

        serverStatus = ServerInformation.ServerStatus.NORMAL;
        if (serverInformation.serverCongestion == serverStatus.ToString())
        {
            statusString = serverStatus.ToString();
            labelColor = colorTable[serverStatus];
        }

        serverStatus = ServerInformation.ServerStatus.SPARSE;
        if (serverInformation.serverCongestion == serverStatus.ToString())
        {
            statusString = serverStatus.ToString();
            labelColor = colorTable[serverStatus];
        }

        serverCrowedLabel.text = Localization.Localize(string.Format("SERVER_{0}", statusString));
        serverCrowedLabel.color = labelColor;

        // Sharing the parent as the radio root groups the checkboxes of all sibling bars, so
        // checking one bar unchecks the others.
        checkbox.radioButtonRoot = transform.parent;
        checkbox.isChecked = false;
    }

    /// <summary>
    /// Checks this bar and reports its server to the listener, if one is set.
    /// </summary>
    void OnClickBar()
    {
        checkbox.isChecked = true;
        if (OnClickServer != null)
        {
            OnClickServer(serverInformation);
        }
    }

    Dictionary<ServerInformation.ServerStatus, Color> colorTable;
    /// <summary>
    /// The table is built in the constructor so that it exists before SetServer runs; each channel
    /// is a 0 to 255 value scaled to the 0 to 1 range.
    /// </summary>
    public ServerStatusBar()
    {
        this.colorTable = new Dictionary<ServerInformation.ServerStatus, Color>() {{ServerInformation.ServerStatus.CROWED, new Color(221f/255f, 0/255f, 0/255f, 255f/255f)},
        {ServerInformation.ServerStatus.NORMAL, new Color(252f/255f, 1f, 23f/255f, 255f/255f)},
        {ServerInformation.ServerStatus.SPARSE, new Color(146f/255f, 246f/255f, 51f/255f, 255f/255f)}};
    }
}
