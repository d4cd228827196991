/*
 * Holds two hidden serialized arrays of GUID strings and objects, and sets a shared static dirty
 * flag whenever an instance is constructed, awakened, disabled or destroyed.
 */
using UnityEngine;

public class FG_GameObjectGUIDs : MonoBehaviour
{

	#region Object GUIDs

	[System.NonSerialized]	public static bool _dirty = true;

	[HideInInspector]
	public string[] guids = new string[0];

	[HideInInspector]
	public Object[] objects = new Object[0];
	#endregion

	#region Marking Dirty
	#pragma warning disable 628
	FG_GameObjectGUIDs() { _dirty = true; }
	#pragma warning restore 628
	void Awake() {
		_dirty = true;
	}

	void OnDisable() {
		_dirty = true;
	}

	void OnDestroy() {
		_dirty = true;
	}

	#endregion
}
