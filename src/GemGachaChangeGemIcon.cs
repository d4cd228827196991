/*
 * Swaps a child sprite to a randomly numbered gem icon and replays the object's position tween.
 */
using UnityEngine;

public class GemGachaChangeGemIcon : MonoBehaviour {

  private UISprite iconSprite;
  private TweenPosition tweenPos;

	// Use this for initialization
	void Start () {
    iconSprite = this.transform.GetComponentInChildren<UISprite>();
    tweenPos = this.transform.GetComponent<TweenPosition> ();   
	}

  void ChangeIcon() {
    // Integer Random.Range excludes its upper bound, giving suffixes 1 through 10.
    iconSprite.spriteName = string.Format("gem_icon_{0}",Random.Range(1,11));
    tweenPos.Reset();
    tweenPos.Play(true);
  }
}
