using UnityEngine;

public class BaitPanel : PanelBase {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
