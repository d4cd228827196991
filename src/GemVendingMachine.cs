/*
 * Runs the gem machine animation. Start resolves the child objects and audio and must run before
 * Play. The Play coroutine swaps the idle visuals for the playing ones, loops the machine sound
 * for 1.5 s when the "sfx" setting is on, starts the scale tween, then releases one gem every 0.2
 * s, tweening each to a random spot. Reset sets a flag that a running Play checks between gems,
 * then hides all gems and rewinds their tweens and the scale tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;

public class GemVendingMachine : MonoBehaviour
{
	public TweenScale tweenScale;
	
	public GameObject vendingMachine;
	public GameObject vmIdle;
	public GameObject vmPlay;
	
	public GameObject gemAniPrefab;
	/// <summary>
	/// Pool of gem objects indexed by draw order; it grows only when a play needs more gems than
	/// any earlier one, and later plays reuse the entries.
	/// </summary>
	public List<GameObject> gemAnis;
	
	private AudioClip machineSound;
	private AudioClip gemOutSound;
	private AudioSource audioSource;
	
	// Use this for initialization
	void Start()
	{
		vendingMachine = transform.FindChild("gemPhone").gameObject;
		tweenScale = GetComponent<TweenScale>();
		
		vmIdle = transform.FindChild("gemPhone/gachaIdle").gameObject;
		vmPlay = transform.FindChild("gemPhone/gachaPlay").gameObject;
		
		gemAnis = new List<GameObject>();
		
		machineSound = Resources.Load("Sound/Gacha/se_gem_c") as AudioClip;
		gemOutSound = Resources.Load("Sound/Gacha/se_gem_d") as AudioClip;
		audioSource = this.gameObject.GetComponent<AudioSource>();
		audioSource.clip = machineSound;
		
		audioSource.loop = true;
	}
	
	private bool reset;
	
	public IEnumerator Play(int count)
	{
		// Clearing the flag here means a Reset made before Play starts has no effect on that play.
		reset = false;

        vmIdle.SetActive(false);
        vmPlay.SetActive(true);
		
		if (Constant.Configuration("sfx", null))
		{
			audioSource.Play();
		}
		
		yield return new WaitForSeconds(1.5F);
		
		if (Constant.Configuration("sfx", null))
		{
			audioSource.Stop();
		}

        tweenScale.Play(true);

		for (int to = 0; to < count; to++)
		{
			// The flag is checked only between gems, so a Reset during the 1.5 s opening wait
			// takes effect at the first loop step.
			if (reset)
			{
				yield break;
			}
			
			if (gemAnis.Count < to + 1)
			{
				gemAnis.Add(NGUITools.AddChild(vendingMachine.transform.parent.parent.gameObject, gemAniPrefab));
			}
			else
			{
				gemAnis[to].SetActive(true);
			}
			
			gemAnis[to].transform.localPosition = new Vector3(100, -210, -130);
			gemAnis[to].GetComponent<TweenPosition>().from = new Vector3(100, -210, -130);

			// Each gem's end point lies in x 20..180 and y −320..−280, with z nudged by y, e.g. y
			// −300 gives z −133.
			float yVal = Random.Range(-280F, -320F);
			gemAnis[to].GetComponent<TweenPosition>().to = new Vector3(Random.Range(20F, 180F), yVal, -130 + yVal / 100);
			gemAnis[to].GetComponent<TweenPosition>().Play(true);
			
			gemAnis[to].GetComponent<TweenRotation>().to = new Vector3(0, 0, Random.Range(-90F, 90F));
			gemAnis[to].GetComponent<TweenRotation>().Play(true);
			
			NGUITools.PlaySound(gemOutSound);
			
			yield return new WaitForSeconds(0.2F);
		}

        vmIdle.SetActive(true);
        vmPlay.SetActive(false);

		// Keeps the coroutine running 1.2 s after idle is restored, so a caller yielding on Play
		// resumes only after that.
		yield return new WaitForSeconds(1.2F);
	}
	
	public void SkipCutScene()
	{
		
	}
	
	public void Reset()
	{
		reset = true;
		
		for (int i = 0; i < gemAnis.Count; i++)
		{
			gemAnis[i].SetActive(false);
			gemAnis[i].GetComponent<TweenPosition>().enabled = false;
			gemAnis[i].GetComponent<TweenPosition>().Reset();
			
			gemAnis[i].GetComponent<TweenRotation>().enabled = false;
			gemAnis[i].GetComponent<TweenRotation>().Reset();
		}
		
		tweenScale.enabled = false;
		tweenScale.Reset();

        vmIdle.SetActive(true);
        vmPlay.SetActive(false);
		
		if (Constant.Configuration("sfx", null))
		{
			audioSource.Stop();
		}
	}
}
