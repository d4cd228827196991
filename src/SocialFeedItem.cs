/*
 * A single feed row. Initialize shows the entry's comment, fades the row in over 0.5s and
 * schedules a FadeOut after 5s in the main scene or 2s elsewhere. FadeIn and FadeOut drive every
 * child TweenAlpha, with tweenGroup 1 capped at 0.6 alpha and the rest at 1, and turn the
 * BoxCollider on or off with visibility. Clicks and drags are passed on to subscribers as events.
 */
using UnityEngine;
using ZeusModel = Zenrilin.Model;
using Zenrilin.Model;

public class SocialFeedItem : MonoBehaviour
{	
	public UILabel feedLabel;
	
    public event System.Action<SocialFeedItem> OnFadeOutComplete;
    public event System.Action OnDragStart;
    public event System.Action OnDragStop;
    public event System.Action<Feeds> OnClickFeedItem;

	TweenPosition tweenPosition;

	Feeds feed;

	// 피드 높이.
    float itemHeight = 72f;
    // 피드 유지 시간.
    float fadeOutTime = 5f;
    bool visible = false;
	
	BoxCollider boxCollider;

	void Awake()
	{
		tweenPosition = GetComponent<TweenPosition>();
		boxCollider = GetComponent<BoxCollider>();
	}
	
	
	public void Initialize(ZeusModel.Feeds f, UIDraggablePanel dragPanel)
    {
		feed = f;
        if (f.sceneType != SceneType.MAIN)
            fadeOutTime = 2f;

		feedLabel.text = feed.comment;

		UIDragPanelContents contents = GetComponent<UIDragPanelContents>();

		if (contents != null)
		{
			contents.draggablePanel = dragPanel;
		}
		
		this.gameObject.SetActive(true);
		
		FadeIn(false, 0.5f);
		
		Invoke("FadeOut", fadeOutTime);
	}
	
	void StartAnimation()
	{
	}
	
	void OnClickItem()
	{
		// Each event is checked for subscribers, because raising one that has none would throw.
		if (OnClickFeedItem != null)
			OnClickFeedItem(feed);
	}
	
	void onDragStart()
	{
		if (OnDragStart != null)
			OnDragStart();
	}
	
	void onDragEnd()
	{
		if (OnDragStop != null)
			OnDragStop();
	}
	
	public void SetFadeOutTimer() {
        // Restarts the countdown: any pending FadeOut is cancelled and a new one is due in 4s.
        CancelInvoke ("FadeOut");

        Invoke("FadeOut", 4f);
    }
    
    public void FadeIn (bool instant = true, float duration = 0.3f) {
        // Cancelling the pending FadeOut keeps the row visible until something schedules the timer
        // again.
        CancelInvoke("FadeOut");

		foreach (var tween in GetComponentsInChildren<TweenAlpha>(true))
		{
			tween.onFinished = null;
            // An instant fade starts at the target alpha, so nothing visibly fades; otherwise a
            // group 1 tween runs from 0 to 0.6 and the others from 0 to 1.
            tween.from = !instant ? 0 : (tween.tweenGroup == 1) ? 0.6f : 1f;
			tween.to = (tween.tweenGroup == 1) ? 0.6f : 1f;
            tween.duration = duration;
			tween.Reset();
			tween.Play(true);
		}
		
		if (boxCollider != null)
		{
			boxCollider.enabled = true;
		}
    }
	
	void FadeOut()
	{
		bool first = false;
		
		foreach (var tween in GetComponentsInChildren<TweenAlpha>(true))
		{
			tween.onFinished = null;
			// Only the first TweenAlpha found carries the completion handler, so OnFadeOutComplete
			// fires once per fade, and never if there are no TweenAlpha children.
			if (!first)
			{ 
				first = true;
				tween.onFinished = tween1 => {
					if (OnFadeOutComplete != null)
						OnFadeOutComplete(this);
				};
			}
			
			tween.from = (tween.tweenGroup == 1) ? 0.6f : 1f;
			tween.to = 0f;
			tween.duration = 0.5f;
			tween.Reset();
			tween.Play(true);
		}
		
		if (boxCollider != null)
		{
			boxCollider.enabled = false;
		}
	}
	
	public void MoveDown()
	{
		Vector3 startPos = transform.localPosition;
		tweenPosition.from = startPos;
		// Slides the row down by one itemHeight, 72 units, from wherever it stands now.
		startPos.y -= itemHeight;
		tweenPosition.to = startPos;
        tweenPosition.duration = 0.2f;
		tweenPosition.Reset();
		tweenPosition.Play(true);                    
	}
			
}
