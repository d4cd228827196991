/*
 * On Awake, when both bundleName and clipName are set, makes sure the object has a tk2dSprite and
 * a tk2dSpriteAnimator and adds any that are missing.
 */
using UnityEngine;

public class LoadAnimatorFromBundle : MonoBehaviour {
	public string bundleName;
	public string clipName;

	void Awake () {
		if ( string.IsNullOrEmpty (bundleName) || string.IsNullOrEmpty (clipName)) {
			return;
		}
		
		tk2dSprite sprite = GetComponent<tk2dSprite>();	
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		
		if(sprite == null ) {  
			sprite = gameObject.AddComponent<tk2dSprite>();
		}
		
		if ( sprite == null ) {
			return;
		}
		
		if(animator == null ) {  
			animator = gameObject.AddComponent<tk2dSpriteAnimator>();
		}
		
		if ( animator == null ) {
			return;
		}

		GameObject animation = null;
		
		if ( animation != null) {
			tk2dSpriteAnimation lib = animation.GetComponent<tk2dSpriteAnimation>();
			if( lib != null ) {
				int clipId = 0;
				// The first clip whose name equals clipName becomes the default. With no match,
				// the default stays clip 0.
				for( int i = 0; i < lib.clips.Length; i ++) {
					if( lib.clips[i].name == clipName) {
						Debug.Log ("default clip id " + i);
						clipId = i;
						break;
					}				
				}
				
				// The library and default clip are set before Play, so Play starts that clip.
				animator.Library = lib;
				animator.DefaultClipId = clipId;
				
				animator.Play();
			} else {
				Debug.Log ("No such prefab");
			}
		} else {
			Debug.Log ("No such prefab");
		}
	}

}
