using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class TermsConditionsPanel : PanelBase
{
    public UnityEngine.GameObject paper;

    public UILabel terms;

    public UILabel personalCondition;

    public UICheckbox checkbox1;

    public UICheckbox checkbox2;

    private string parameter;

    private Player backupPlayer;

    /// <summary>
    /// Instantiates a new instance of the <see cref="TermsConditionsPanel"/> class.
    /// </summary>
    public TermsConditionsPanel()
    {
    }

    /// <summary>
    /// This function is called when the object becomes enabled and active.
    /// </summary>
    private void OnEnable()
    {
        // Rewinding every tweener on the paper makes its entry animation play again each time the
        // panel is re-enabled.
        UITweener[] components = this.paper.GetComponents<UITweener>();
        for (int i = 0; i < components.Length; i++)
        {
            components[i].Reset();
        }
        // Both boxes start unticked on every entry, so agreement from an earlier visit is never
        // carried over.
        this.checkbox1.isChecked = false;
        this.checkbox2.isChecked = false;
    }

    /// <summary>
    /// Show the specified param.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public override void Show(params object[] param)
    {
        // Only a single string argument sets the mode; any other argument list keeps the value
        // from the previous Show.
        if (param.Length == 1 && param[0] is string)
        {
            this.parameter = param[0] as string;
        }
        base.Show(param);
        // In "just" mode the page is read-only, so the checkboxes are hidden and the header back
        // action is left as it was.
        if (this.parameter != "just")
        {
            this.SceneManager.HeaderPanel.BackAction = (() => this.SceneManager.ShowPanel("Panel2_SelectMethod", new object[0]));
            this.checkbox1.gameObject.SetActive(true);
            this.checkbox2.gameObject.SetActive(true);
        }
        else
        {
            this.checkbox1.gameObject.SetActive(false);
            this.checkbox2.gameObject.SetActive(false);
        }
        // The player is kept so that onLoadTerm can put it back if the session has lost it by the
        // time the terms arrive.
        this.backupPlayer = SessionUtil.FindPlayer();
        this.SceneManager.Popup("LoadingPopup").ShowProgress<TermAndCondition>(ApiRequestFactory.GetTerm(), new System.Action<TermAndCondition>(this.onLoadTerm), new System.Func<int, string, bool>(this.onApiError));
    }

    /// <summary>
    /// Ons the load term.
    /// </summary>
    /// <param name="term">Term.</param>
    private void onLoadTerm(TermAndCondition term)
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null)
        {
            Constant.CurrentPlayer = this.backupPlayer;
        }
        this.terms.text = term.useTermContent;
        this.personalCondition.text = term.personTermContent;
    }

    /// <summary>
    /// raised when click agree
    /// </summary>
    private void OnClickAgree()
    {
        // In "just" mode Agree only closes the page and sends no request.
        if (this.parameter == "just")
        {
            this.SceneManager.GoBack(null);
            return;
        }
        // Both checkboxes must be ticked; otherwise a prompt is shown and no request is sent.
        if (!this.checkbox1.isChecked || !this.checkbox2.isChecked)
        {
            this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "PLEASE_AGREE", null, null);
            return;
        }
        this.SceneManager.Popup("LoadingPopup").ShowProgress<object>(ApiRequestFactory.AgreeTerm(), new System.Action<object>(this.onAgreeComplete), new System.Func<int, string, bool>(this.onApiError));
    }

    /// <summary>
    /// Ons the agree complete.
    /// </summary>
    /// <param name="o">O.</param>
    private void onAgreeComplete(object o)
    {
        // Only a boxed true counts as success; null or any other result shows the no-response
        // popup and resets the scene.
        if (o is bool && (bool)o)
        {
            this.SceneManager.ShowPanel("Panel2_SelectMethod", new object[0]);
            return;
        }
        this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SERVER_NO_RESPONSE", () =>
        {
            global::SceneManager.ResetScene(false);
        }, null);
    }

    /// <summary>
    /// Ons the api error.
    /// </summary>
    /// <returns><c>true</c>, if api error was ond, <c>false</c> otherwise.</returns>
    /// <param name="code">Code.</param>
    /// <param name="msg">Message.</param>
    private bool onApiError(int code, string msg)
    {
        // Returning false means this panel does not handle the error itself.
        return false;
    }
}
