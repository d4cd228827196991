/*
 * Shows the player's VIP level and points on a slider, and animates both after points are earned.
 * Start reads the cached VIP data once. UpdateProgressbar, reached through the static instance,
 * refreshes the data and runs PlayAnimation when the points changed. PlayAnimation steps through
 * each gained level with a banner and a gift list, while Update moves the slider every frame. It
 * then shows a player level-up popup if the player level changed, and finally runs the caller's
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class VIP_Progressbar : MonoBehaviour
{
	public UISlider progressbar;
	public GameObject giftListButton;
	public UILabel vipLevelLabel;
	public UILabel vipExpLabel;
	public GameObject vipInfoPrefab;
	public GameObject vipContentsPrefab;
	public GameObject levelUpPopupPrefab;
	public CommonHeader commonHeader;
	public GameObject dimBackground;

	private VIP_Info vipInfo;
	private int nextPoint;
	private int currentPoint;
	/// <summary>
	/// prevPoint and nextPoint bound the slider segment of the current level, and currentPoint is
	/// the point total shown now.
	/// </summary>
	private int prevPoint;
	private int playerVipLevel;
	private Player oldPlayer;
	public System.Action onCompleteUpdateProgressBar;
	
	void Awake()
	{
		// The latest instance to awake replaces any earlier one as the target of
		// UpdateProgressbar.
		VipProgressbarInstance = this;
		
		if(commonHeader) {
			commonHeader.gameObject.SetActive(false);
		}
		if(dimBackground) {
			dimBackground.SetActive(false);
		}
	}
	
	IEnumerator Start()
	{
		// Wait for scene to be initialized.
		while(SceneManager.Instance == null) {
			yield return new WaitForEndOfFrame();
		}

		if(Constant.clientVIPInformation == null || Constant.clientVIPInformation.vipGiftInfo == null ) {
			yield return StartCoroutine( ClientVIPInformation.UpdateVIPInfo() );
		}
		
		if(Constant.clientVIPInformation != null && Constant.clientVIPInformation.vipGiftInfo != null ) {
			nextPoint = Constant.clientVIPInformation.vipGiftInfo.nextPoint;
			currentPoint = Constant.clientVIPInformation.vipGiftInfo.vipPoint;
			playerVipLevel = Constant.clientVIPInformation.vipGiftInfo.vipLevel;

			oldPlayer = SessionUtil.FindPlayer();

			prevPoint = Constant.clientVIPInformation.vipGiftInfo.GetCurrentStartPoint(playerVipLevel);
			// Fill of the current segment. For example, prevPoint 100, nextPoint 300 and
			// currentPoint 150 give (150-100)/(300-100) = 0.25.
			float rate = (float)(currentPoint - prevPoint) / (float)(nextPoint - prevPoint);
			
			if(progressbar) {
				progressbar.sliderValue = rate;
			}
			
			if(vipLevelLabel) {
				vipLevelLabel.text = playerVipLevel.ToString();
			}
			
			if(vipExpLabel) {
				vipExpLabel.text = nextPoint > 0 ? string.Format("{0} / {1}", currentPoint, nextPoint) : "-";
			}
		
			gameObject.SetActive(true);
		} 
	}
	
	void OnClickShowInfo()
	{
		if(vipInfoPrefab) {
			// Hide NepPopup
			if(SceneManager.Instance) {
				SceneManager.Instance.RemovePopup("NepPopup");
			}
			
			// Create vip info and show
			if(!vipInfo) {
				vipInfo = NGUITools.AddChild(transform.parent.gameObject, vipInfoPrefab).GetComponent<VIP_Info> ();
			}

			// Destroy is deferred to the end of the frame, so the next line still runs and shows
			// the info view in place of this bar.
			Destroy(gameObject);
			vipInfo.gameObject.SetActive(true);
		}
	}

	static public VIP_Progressbar VipProgressbarInstance = null;	
	static public void UpdateProgressbar(System.Action onCompleteAction)
	{
		// With no active bar the callback runs at once, so callers can chain work without knowing
		// whether the bar is on screen.
		if(VipProgressbarInstance && VipProgressbarInstance.gameObject.activeInHierarchy) {
			VipProgressbarInstance.onCompleteUpdateProgressBar = onCompleteAction;
			VipProgressbarInstance.UpdateVipProgress();
		}
		else {
			if(onCompleteAction != null) {
				onCompleteAction();
			}
		}
	}
	
	public void UpdateVipProgress()
	{
		// Only do animate when popup is active
		if(!gameObject.activeInHierarchy) {
			if(onCompleteUpdateProgressBar != null) {
				onCompleteUpdateProgressBar();
			}
			return;
		}
		
		StartCoroutine(PerformUpdateVipProgress());
	}
	
	IEnumerator PerformUpdateVipProgress()
	{
		// Clicks stay blocked through the refresh and the animation. PlayAnimation reopens them
		// only while a gift list waits for the player.
		SceneManager.Instance.EnableClick(false, 0.0f);
		// VIP Info update
		yield return StartCoroutine(ClientVIPInformation.UpdateInformation(true));
		
		// Compares the shown points with the refreshed value. With no change, the slider is left
		// as it is.
		if(currentPoint != Constant.clientVIPInformation.vipGiftInfo.vipPoint) {
			yield return StartCoroutine(PlayAnimation());
		}
		
		SceneManager.Instance.EnableClick(true, 0.0f);
		
		// Check Player Level Change
		Player newPlayer = SessionUtil.FindPlayer();
		
		// oldPlayer is captured in Start and refreshed after each level-up, so a player level-up
		// is found against the last known state.
		if(oldPlayer.level != newPlayer.level) {
			Debug.Log("LevelUp");
			LevelUpPopup popup = NGUITools.AddChild(transform.parent.gameObject, levelUpPopupPrefab).GetComponent<LevelUpPopup>();
			popup.gameObject.BringUp(-450);
			popup.gameObject.SetActive(true);
			
			// Show level up
			yield return StartCoroutine(popup.ShowLevelUp(oldPlayer, newPlayer));
			oldPlayer = newPlayer;
		}
		else {
			Debug.Log("NoLevelUp");
		}	
		
		// Call Function
		if(onCompleteUpdateProgressBar != null) {
			onCompleteUpdateProgressBar();
		}
	}
	
	/// <summary>
	/// State shared with Update. PlayAnimation sets the segment, speed and limit, raises
	/// progressbarUpdating, and yields until Update clears it. waiting is cleared by the header's
	/// back action or by OnClickBackground.
	/// </summary>
	private float duration;
	private float animationSpeed;
	private bool progressbarUpdating;
	private int animationLimit;
	float animationTime;
	private float currentPointFloat;
	bool waiting = true;
	IEnumerator PlayAnimation() {
		Transform baseContainer = transform.parent;
		
		if(baseContainer && baseContainer.gameObject.name == "Popup") {
			// Pre bring up popup
			baseContainer.gameObject.BringUp(-100);
		}
		
		duration = 1.0f;
		int lastPlayerVipLevel = Constant.clientVIPInformation.vipGiftInfo.vipLevel;

		if(lastPlayerVipLevel <= playerVipLevel) {
			duration = 1.0f;
		}
		else {
			// Each gained level gets an equal share of one second, but no less than 0.5 s. For
			// example, going from level 2 to level 5 gives 1/3, which is raised to 0.5.
			duration = Mathf.Max(0.5f, duration / (lastPlayerVipLevel - playerVipLevel));
		}
		
		// Gradually increase vip level from current level to new level
		for(int i = playerVipLevel ; i <= lastPlayerVipLevel ; i++) {
			if(vipLevelLabel) {
				vipLevelLabel.text = i.ToString();
			}
			
			if(i > playerVipLevel) {
				BannerText banner = SceneManager.Instance.Popup<BannerText>("BannerText");
				banner.gameObject.BringUp(-450);
				banner.onFinishAnimation = delegate {
				};
				
				banner.ShowBanner(string.Format("VIP {0} {1}", i, Localization.Localize("VIP_PROGRESS_STEP")), false);
				
				// Wait banner end animation
				yield return new WaitForSeconds(2.0f);
				
				// Show vip gifts
				dimBackground.SetActive(true);
				commonHeader.BackAction = delegate {
					waiting = false;
				};
				commonHeader.gameObject.SetActive(true);
				commonHeader.gameObject.BringUp(-10);
				
				// Clicks are reopened so the player can close the gift list, and they are blocked
				// again once the list is destroyed.
				SceneManager.Instance.EnableClick(true, 0.0f);
				VIP_Info_Contents contents = NGUITools.AddChild(gameObject, vipContentsPrefab).GetComponent<VIP_Info_Contents>();
				contents.gameObject.MoveObject(new Vector3(0, -350, -20));				
				contents.SetVipInfoWithAnimation(i, Constant.clientVIPInformation.vipGiftInfo.GetGift(i));
				contents.gameObject.SetActive(true);
				
				Debug.Log("W1");
				// Reset here so a close from an earlier level does not end this wait at once.
				waiting = true;
				while(waiting) {
					yield return null;
				}
				Debug.Log("W2");
				Destroy(contents.gameObject);
				commonHeader.gameObject.SetActive(false);
				
				dimBackground.SetActive(false);
				SceneManager.Instance.EnableClick(false, 0.0f);
			}
		
			// Gradually Update progress bar
			if(i < 12) {
				currentPointFloat = currentPoint;
				prevPoint = Constant.clientVIPInformation.vipGiftInfo.GetPrevPoint(i + 1);
				nextPoint = Constant.clientVIPInformation.vipGiftInfo.GetPrevPoint(i + 2);
				animationLimit = Mathf.Min(nextPoint, Constant.clientVIPInformation.vipGiftInfo.vipPoint);
				animationTime = Time.time;
				// Points per second. For example, currentPoint 150, a limit of 300 and a duration
				// of 0.5 give 300 per second, filling the segment in half a second. The 0.5 floor
				// keeps the speed positive.
				animationSpeed = Mathf.Max(0.5f, (animationLimit - currentPoint) / duration);
				progressbarUpdating = true;
				
				while(progressbarUpdating) {
					yield return null;
				}
			}
		}
		
		// Resyncs to the refreshed data so the next update compares against it and starts from the
		// new level.
		nextPoint = Constant.clientVIPInformation.vipGiftInfo.nextPoint;
		currentPoint = Constant.clientVIPInformation.vipGiftInfo.vipPoint;
		playerVipLevel = Constant.clientVIPInformation.vipGiftInfo.vipLevel;
	}
	
	void Update()
	{
		if(progressbarUpdating) {
			float rate = (currentPointFloat - prevPoint) / (nextPoint - prevPoint);
			
			currentPointFloat += (animationSpeed * Time.deltaTime);
			currentPoint = (int)currentPointFloat;
			
			// Reaching the limit clamps the shown points and clears progressbarUpdating, which
			// releases PlayAnimation's wait loop.
			if(currentPoint >= animationLimit) {
				currentPoint = animationLimit;
				progressbarUpdating = false;
			}
			
			if(progressbar) {
				progressbar.sliderValue = rate;
			}
			
			if(vipExpLabel) {
				vipExpLabel.text = nextPoint > 0 ? string.Format("{0} / {1}", currentPoint, nextPoint) : "-";
			}
		}
	}
	
	void OnClickBackground()
	{
		waiting = false;
	}
}
