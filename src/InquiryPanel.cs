/*
 * Handles the customer inquiry form: Show needs the ConfigurationResult passed as its first
 * argument and goes back without showing otherwise, then fills the type and product lists and a
 * device summary. onClickRegister checks the fields and the terms checkbox, builds a
 * CustomerRequestData and sends it through the loading popup, and onCompleteSendRequest clears the
 * form and leaves once the thank-you popup is confirmed.
 */
using UnityEngine;

public class InquiryPanel : PanelBase
{
    public UIPopupList inqType;
    public UIPopupList inqProduct;
    public UIPopupList inqGooglePlay;
    public UIInput inqTitle;
    public UIInput inqBody;
    public UIInput inqEmail;

    public UICheckbox inqCheckbox;

    public UILabel inqInfo;

    public UIImageButton submitButton;

    private Zenrilin.Model.ConfigurationResult configurationResult;

    void Awake()
    {
        if (inqCheckbox != null)
        {
            // The terms checkbox starts unchecked, so it must be ticked before onClickRegister
            // accepts a submission.
            inqCheckbox.isChecked = false;
        }
    }

    override public void Show(params object[] param)
    {
        configurationResult = param != null && param.Length > 0 ? param[0] as Zenrilin.Model.ConfigurationResult : null;
        if (configurationResult == null)
        {
            SceneManager.GoBack();
            return;
        }

        Initialize();

        base.Show(param);
    }

    private void Initialize()
    {
        InitializePopupList(inqType, configurationResult.questionTypes);
        InitializePopupList(inqProduct, configurationResult.iapProductTypes);
        setSystemInformation();
    }

    /// <summary>
    /// Each option K becomes the localization key INQ_T_K; onClickRegister strips the prefix from
    /// the selection before sending.
    /// </summary>
    private void InitializePopupList(UIPopupList popupList, string[] options)
    {
        popupList.isLocalized = true;
        popupList.items.Clear();

        foreach (string key in options)
        {
            popupList.items.Add("INQ_T_" + key);
        }
    }

    private void setSystemInformation()
    {
        Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();
        string body = string.Empty;

        // The summary is built only when a session player exists; device and OS are cut to 18
        // characters for display, while the request sends them in full.
        if (player != null)
        {
            string device = SystemInfo.deviceModel;
            if (device.Length > 18)
            {
                device = device.Substring(0, 18);
            }
            string os = SystemInfo.operatingSystem;
            if (os.Length > 18)
            {
                os = os.Substring(0, 18);
            }
            
            body = string.Format("{0}\n{1}\n{2}\n{3}"
                                 , player.nickname
                                 , device
                                 , os
                                 , configurationResult.appVersion);
        }

        if(inqInfo != null)
        {
            inqInfo.text = body;
        }
    }

    void onClickRegister()
    {
        string title = inqTitle.text.Trim();
        string body = inqBody.text.Trim();
        string email = inqEmail.text.Trim();
        bool term = inqCheckbox.isChecked;

        // Missing title, body or email is reported before the terms check, so each attempt shows
        // one message.
        if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(body) || string.IsNullOrEmpty(email))
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_NEED_INPUT");
            return;
        }
        else if (!term)
        {
            SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_NEED_TERM");
            return;
        }

        // Replace removes the INQ_T_ prefix added in InitializePopupList, turning the shown
        // selection back into the server's option key.
        var param = new Zenrilin.Model.CustomerRequestData()
        {
            type = inqType.selection.Replace("INQ_T_", string.Empty),
            title = title,
            content = body,
            replyMail = email,
            osVersion = SystemInfo.operatingSystem,
            device = SystemInfo.deviceModel,
            iapProductType = inqProduct.selection.Replace("INQ_T_", string.Empty),
            deviceId = SystemInfo.deviceUniqueIdentifier
        };

        SceneManager.Popup<LoadingPopup>("LoadingPopup").ShowProgress(Zenrilin.Support.ApiRequestFactory.SendCustomerRequest(param), onCompleteSendRequest);
    }

    private void OnClickTerm()
    {
        SceneManager.ShowPanel("Terms&Conditions", "just");
    }

    private void onCompleteSendRequest()
    {
        // The form is cleared only after the thank-you popup is confirmed, and then the panel goes
        // back.
        SceneManager.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_THANKYOU", delegate()
          { 
              inqTitle.text = string.Empty;
              inqBody.text = string.Empty;
              inqEmail.text = string.Empty;
              inqCheckbox.isChecked = false;

              SceneManager.GoBack();
          });
    }
}
