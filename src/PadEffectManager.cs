using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// The effects on the pad grid: where a touch landed, a miss (bad), a guarded miss, a touch
/// master's clear and the auto-combat finger. Each shows at its place for a moment.
/// </summary>
public class PadEffectManager : MonoBehaviour
{
	public GameObject touchPoint;
	public GameObject bad;
	public GameObject guard;
	public GameObject touchMaster;
	public AutoCombatFinger autoFinger;

	CombatPlayManager gameManager;

	public void Init(CombatPlayManager manager)
	{
		gameManager = manager;
	}

	void Show(GameObject effect, Vector3 position)
	{
		effect.transform.position = position;
		effect.SetActive(true);
		StartCoroutine(HideLater(effect));
	}

	System.Collections.IEnumerator HideLater(GameObject effect)
	{
		yield return new WaitForSeconds(0.5f);
		effect.SetActive(false);
	}

	public void ShowTouchPoint(float x, float y) { Show(touchPoint, new Vector3(x, y, 0f)); }
	public void ShowBad(float x, float y) { Show(bad, new Vector3(x, y, 0f)); }
	public void ShowGuard(float x, float y) { Show(guard, new Vector3(x, y, 0f)); }

	public void ShowTouchMaster(Vector3 padLocalPosition)
	{
		touchMaster.transform.localPosition = padLocalPosition;
		touchMaster.SetActive(true);
		StartCoroutine(HideLater(touchMaster));
	}

	/// <summary>The auto-combat finger plays the pad at that index (a swipe on a slice pad).</summary>
	public void AutoFingerPlay(int index, Direction? direction, Vector3 padLocalPosition)
	{
		Show(autoFinger.gameObject, gameManager.padDisplayPanel.transform.TransformPoint(padLocalPosition));
	}
}
