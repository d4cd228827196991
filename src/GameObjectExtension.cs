/*
 * Extension methods that set a GameObject's local position, either the whole vector or only its z
 * value.
 */
using UnityEngine;

public static class GameObjectExtension
{
	public static void BringUp(this GameObject gameObject, float z)
	{
		// Vector3 is a struct, so the copy is edited and then written back, because a field of
		// transform.localPosition cannot be assigned directly.
		Vector3 p = gameObject.transform.localPosition;
		p.z = z;
		gameObject.transform.localPosition = p;
	}

	public static void MoveObject (this GameObject gameObject, Vector3 position)
	{
		gameObject.transform.localPosition = position;
	}
}
