using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;

/// <summary>
/// Empty component, with no per-frame or startup work.
/// </summary>
public class TopEventBanner : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {	

	}
}
