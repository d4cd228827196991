using UnityEngine;

public class PlayerHpEffectManager : MonoBehaviour {

    public GameObject hpEffectLabel = null;

    public GameObject hpEffectManager = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Spawns one label from the hpEffectLabel prefab under hpEffectManager and moves it slightly
    /// down from the parent origin.
    /// </summary>
    public void CreateLabelEffect(string val)
    {
        GameObject newEffect = NGUITools.AddChild(hpEffectManager, hpEffectLabel);
        newEffect.transform.Translate(0, -0.1f, 0);
        newEffect.GetComponent<UILabel>().text = val;

    }
}
