using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

/// <summary>
/// The header over the screens: the back button and the player's money (NEP, tune, essence, gacha
/// points). Each panel brings its HeaderOptions; the money follows the signed-in player unless the
/// animation is paused, and a tap on a money opens its charge popup.
/// </summary>
public class CommonHeader : MonoBehaviour
{
	[Serializable]
	public class HeaderOptions
	{
		public enum BackButtonType { NONE, BACK, BACK_AND_MENU }

		public BackButtonType BackButton = BackButtonType.BACK;
		public bool MainVisible = true;
		public bool NepVisible = true;
		public bool TuneVisible = true;
		public bool EssenceVisible = true;
		public bool GachaVisible = true;
	}

	/// <summary>One money of the header: its label shows the value.</summary>
	public class MoneyPanel : MonoBehaviour
	{
		public UILabel label;
		public int Value { get; private set; }

		public void SetValue(int value)
		{
			Value = value;
			if (label != null)
				label.text = value.ToString("N0");
		}

		/// <summary>A money with a cap shows "value/max".</summary>
		public void SetValue(int value, int max)
		{
			SetValue(value);
			if (label != null)
				label.text = value.ToString("N0") + "/" + max.ToString("N0");
		}
	}

	public GameObject BackPanel;
	public GameObject MenuPanel;
	public GameObject MainPanel;
	public MoneyPanel NepPanel;
	public MoneyPanel TunePanel;
	public MoneyPanel EssencePanel;
	public MoneyPanel GachaPanel;

	public Action BackAction;

	HeaderOptions options = new HeaderOptions();
	bool paused;
	bool popupEnabled = true;

	public HeaderOptions Options
	{
		get { return options; }
		set
		{
			options = value ?? new HeaderOptions();
			BackPanel.SetActive(options.BackButton != HeaderOptions.BackButtonType.NONE);
			MenuPanel.SetActive(options.BackButton == HeaderOptions.BackButtonType.BACK_AND_MENU);
			MainPanel.SetActive(options.MainVisible);
			NepPanel.gameObject.SetActive(options.NepVisible);
			TunePanel.gameObject.SetActive(options.TuneVisible);
			EssencePanel.gameObject.SetActive(options.EssenceVisible);
			GachaPanel.gameObject.SetActive(options.GachaVisible);
		}
	}

	void Awake()
	{
		SessionUtil.RegisterPlayerDataChangeAction(OnPlayerChanged);
	}

	void OnEnable()
	{
		Refresh(SessionUtil.FindPlayer());
	}

	void OnDestroy()
	{
		SessionUtil.UnregisterPlayerDataChangeAction(OnPlayerChanged);
	}

	void OnPlayerChanged(Player before, Player after)
	{
		if (!paused)
			Refresh(after);
	}

	void Refresh(Player player)
	{
		if (player == null)
			return;
		NepPanel.SetValue(player.nep);
		TunePanel.SetValue(player.tune, player.maxTune);
		EssencePanel.SetValue(player.essence, player.maxEssence);
		GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);
	}

	/// <summary>
	/// Shows the player's money as it is now (the last change); the header follows the player again.
	/// </summary>
	public void AnimateLastChange(float sparkRate = 1f)
	{
		paused = false;
		Refresh(SessionUtil.FindPlayer());
	}

	/// <summary>While paused the money keeps what the screen set, until AnimateLastChange.</summary>
	public void PauseAnimation(bool pause)
	{
		paused = pause;
	}

	public void EnablePopup(bool enable)
	{
		popupEnabled = enable;
	}

	/// <summary>A popup's own header with a BackAction runs it; otherwise back goes through the screen shown.</summary>
	void OnClickBack()
	{
		PanelBase panel = SceneManager.Instance != null && (SceneManager.Instance.HeaderPanel == this || BackAction == null) ? SceneManager.Instance.GetCurrentPanel() : null;
		if (panel != null)
			panel.OnBackButtonPressed();
		else if (BackAction != null)
			BackAction();
	}

	void OnClickMenu()
	{
		PanelBase panel = SceneManager.Instance != null ? SceneManager.Instance.GetCurrentPanel() : null;
		if (panel != null)
			panel.OnMenuButtonPressed();
	}

	void OnClickMain()
	{
		if (SceneManager.Instance != null)
			SceneManager.Instance.GoToScene("main");
	}

	void OnClickNep() { Charge(MoneyType.NEP); }
	void OnClickTune() { Charge(MoneyType.TUNE); }
	void OnClickEssence() { Charge(MoneyType.ESSENCE); }

	void Charge(MoneyType type)
	{
		if (popupEnabled && SceneManager.Instance != null)
			SceneManager.Instance.PopupChargeMoney(type);
	}
}
