using UnityEngine;

/// <summary>
/// The game's logo on the sign-in screen; it moves up to make room for the sign-in buttons.
/// </summary>
public class LoginLogo : MonoBehaviour
{
	public Vector3 upPosition = new Vector3(0f, 150f, 0f);
	public float moveTime = 0.5f;

	public void MoveUp()
	{
		TweenPosition.Begin(gameObject, moveTime, upPosition);
	}
}
