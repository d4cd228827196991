/*
 * Hides every child popup at Start, then shows or hides them by child name. Pop toggles the named
 * child: an active one is hidden, and an inactive one is activated with every tween under it
 * played forward.
 */
using UnityEngine;

public class LeftPopup : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{
	
	}
	
	public void Pop(string name)
	{
	    // name must resolve to a child path; otherwise FindChild yields null and .gameObject
	    // throws.
	    GameObject obj = transform.FindChild(name).gameObject;
		
		if (NGUITools.GetActive(obj) == true)
		{
			obj.SetActive(false);
			return;
		}
		
		obj.SetActive(true);

        UITweener[] tweens = obj.GetComponentsInChildren<UITweener>();

        foreach (UITweener tween in tweens)
        {
            tween.Play(true);
        }
	}
	
	public void Hide(string name)
	{
		GameObject obj = transform.FindChild(name).gameObject;
		obj.SetActive(false);
 	}
}
