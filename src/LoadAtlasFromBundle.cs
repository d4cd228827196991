/*
 * On Awake, also in the editor, gives this object's UISprite the atlas named by bundleName and
 * atlasName when both are set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LoadAtlasFromBundle : MonoBehaviour {
	
    public string bundleName;
    public string atlasName;
	
	void Awake () {
		
		UISprite sprite = GetComponent<UISprite>();
		
		if( sprite != null && !string.IsNullOrEmpty(bundleName) && !string.IsNullOrEmpty(atlasName)) {
			sprite.atlas = AssetBundleManager.getAssetBundleAtlas(bundleName, atlasName);
		}
	}
}
