/*
 * Drives one gacha phone object. Start sorts the object's UITweeners by tweenGroup into pin,
 * focus, sweep and move-center animations, then starts UpdatePhoneInfo. That coroutine waits frame
 * by frame for the player, then fills the mileage counter and the free label or cooldown timer for
 * the phone's type. The pin, select, sweep and move methods play those tweens, stop and rewind any
 * child Animation, and toggle the BoxCollider.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Util;

public class ObjectPhone : MonoBehaviour
{
    public enum PhoneType {NORMAL, PREMIUM, BEST, GEM};
	
	public PhoneType phoneType;
	
	public AudioClip pinDownSound;
	
	public GameObject spriteNep;
	public GameObject spriteGacha;
	
	public UILabel labelPrice;
	public UILabel mileageCounterLabel;
	
	public UILabel freeLabel;
	public LeftTimeCounter freeTimer;
	
	UITweener pinAnimation;
	UITweener focusAnimation;
	UITweener sweepAnimation;
	UITweener moveCenterAnimation;
	
	float pinDownDelay;
	float pinDuration;

    bool selected;

    public System.Action<bool> onCompletePinDown;
	
	// Use this for initialization
	void Start()
	{
		UITweener[] ts = gameObject.GetComponents<UITweener>();
		
		foreach (UITweener t in ts)
		{
			switch (t.tweenGroup)
			{
			// Groups 1 to 4 map to pin, focus, sweep and move-center; tweeners with other groups
			// are ignored.
			case 1:
				pinAnimation = t;
				break;
			case 2:
				focusAnimation = t;
				break;
			case 3:
				sweepAnimation = t;
				break;
			case 4:
				moveCenterAnimation = t;
				break;
			}
		}
		
		// Needs a group-1 tweener on the object, or this line throws.
		pinDownDelay = pinAnimation.delay;
		pinDuration = pinAnimation.duration;
		
		StartCoroutine(UpdatePhoneInfo());
    }
	
	public IEnumerator UpdatePhoneInfo()
	{
		if (mileageCounterLabel != null)
		{
			var player = SessionUtil.FindPlayer();
			// Polls once per frame until the session has a player.
			while (player == null)
			{
				yield return null;
				player = SessionUtil.FindPlayer();
			}
            
			// Shows the draws left, e.g. max 10 with mileage 7 shows 3, at scale 16; at zero it
			// shows the confirmed text in green at scale 24.
			if (player.gatcharMileageMax - player.gatcharMileage != 0)
			{
				mileageCounterLabel.text = string.Format(Localization.Localize("GACHA_MILEAGE_COUNTER"), player.gatcharMileageMax - player.gatcharMileage);
				mileageCounterLabel.transform.localScale = new Vector3(16, 16, 1);
			}
			else
			{
				mileageCounterLabel.text = "[b3de1d]" + Localization.Localize("CONFIRMED_GACHA");
				mileageCounterLabel.transform.localScale = new Vector3(24, 24, 1);
			}
		}
		
		if (freeLabel != null && freeTimer != null)
		{		
			var player = SessionUtil.FindPlayer();
			while (player == null)
			{
				yield return null;
				player = SessionUtil.FindPlayer();
			}
			
			// A flag value of 1 for the matching type shows the free label; any other value shows
			// the countdown.
			if ((phoneType == PhoneType.BEST && player.freeBestGatchar == 1) ||
				(phoneType == PhoneType.PREMIUM && player.freePremiumGatchar == 1) ||
                (phoneType == PhoneType.GEM && player.freeGemGatchar == 1))
			{
				freeLabel.gameObject.SetActive(true);
				freeTimer.gameObject.SetActive(false);
			}
			else
			{
				freeLabel.gameObject.SetActive(false);
				freeTimer.gameObject.SetActive(true);
				
				SetFreeCoolTime(player, false);
			}					
		}
	}
	
	private void SetFreeCoolTime(Zenrilin.Model.Player player, bool useDefaultTime)
	{
		// NORMAL has no case, so its timer is activated but not initialised here.
		switch (phoneType)
		{
		case PhoneType.PREMIUM:
				freeTimer.Init(useDefaultTime ? 172800F : player.premiumLeftTime, null, ()=>{freeTimer.gameObject.SetActive(false);freeLabel.gameObject.SetActive(true);});
			break;
			
		case PhoneType.BEST:
				freeTimer.Init(useDefaultTime ? 86400F : player.bestLeftTime, null, ()=>{freeTimer.gameObject.SetActive(false);freeLabel.gameObject.SetActive(true);});
			break;
            case PhoneType.GEM:
                freeTimer.Init(useDefaultTime ? 108000f : player.gemLeftTime, null, () => { freeTimer.gameObject.SetActive(false); freeLabel.gameObject.SetActive(true); });
                break;
		}
	}
	
    public void SetGachaFee()
    {
        this.labelPrice.gameObject.SetActive(false);
        this.spriteNep.SetActive(false);
        this.spriteGacha.SetActive(false);
    }

    public bool Selected
    {
        get { return selected; }
    }
	
	bool isPinDown;
	
	public void PinComplete()
	{
        // The sound plays only on the first completion after PinDown cleared isPinDown; repeats
        // still invoke the callback.
        if (this.pinDownSound != null && isPinDown == false)
        {
            NGUITools.PlaySound(this.pinDownSound);
        }

		isPinDown = true;

        if (this.onCompletePinDown != null)
        {
            this.onCompletePinDown(this.isPinDown);
        }
	}
	
	public void PinDown()
	{
		isPinDown = false;
		
        if (pinAnimation != null)
        {
            pinAnimation.Play(true);
        }
		
		StopAnimation();
        Enable();
	}
	
	/// <summary>
	/// The shortened delay and duration stay on the tweener and apply to later PinDown plays as
	/// well.
	/// </summary>
	public void PinUp()
	{
        if (pinAnimation != null)
        {
            pinAnimation.delay = 0F;
            pinAnimation.duration = 0.3F;

            pinAnimation.Play(false);
        }
	}
	
	public void SelectPhone()
	{
        if (focusAnimation != null)
        {
            // Reset before Play restarts the tween from its start even if it last ran.
            focusAnimation.Reset();
            focusAnimation.Play(true);
        }
		
		var animation = GetComponentInChildren<Animation>();
		
		if (animation != null)
		{
			animation.Play();
		}

        selected = true;
	}

    public void DeselectPhone()
    {
        if (focusAnimation != null)
        {
            focusAnimation.Play(false);
        }

        StopAnimation();

        selected = false;
    }
	
	private void StopAnimation()
	{
		var animation = GetComponentInChildren<Animation>();
		
		if (animation != null)
		{
			animation.Stop();
			animation.Rewind();
		}
	}
	
    public void Sweep()
    {
        if (sweepAnimation != null)
        {
            sweepAnimation.Reset();
            sweepAnimation.Play(true);
        }

        StopAnimation();

        // A swept phone counts as deselected without playing the focus tween backwards.
        selected = false;
    }
	
	public void MoveCenter()
	{
        if (moveCenterAnimation != null)
        {
            moveCenterAnimation.Reset();
            moveCenterAnimation.Play(true);
        }
	}
	
	public void Disable()
	{
		GetComponent<BoxCollider>().enabled = false;
	}
	
	/// <summary>
	/// Zero delay and duration make the following PinDown snap to the pinned pose; unlike PinDown,
	/// this needs pinAnimation to exist.
	/// </summary>
	public void Reset()
	{
		pinAnimation.delay = 0F;
		pinAnimation.duration = 0F;
		
		PinDown();
	}
	
	public void Enable()
	{
		GetComponent<BoxCollider>().enabled = true;
	}
}
