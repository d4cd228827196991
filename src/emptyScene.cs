/*
 * Transition scene that collects garbage, waits for unused assets to unload, then loads the stage
 * scene.
 */
using UnityEngine;
using System.Collections;

public class emptyScene : MonoBehaviour {

	void Awake () {
	}
	
	IEnumerator Start(){
		System.GC.Collect();
		AsyncOperation op = Resources.UnloadUnusedAssets ();
		yield return op;
		
		Application.LoadLevel ("stage");	// 다음 씬 로드
	}

}
