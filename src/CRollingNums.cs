/*
 * Animates a UILabel's number toward a target capped at 100 and tints the label by twenty-point
 * bands. To stores the target, picks the color and restarts the _to coroutine. _to steps the
 * number each frame for roughly duration seconds. At 100 the label's TweenColor is enabled instead
 * of a fixed band color.
 */
using UnityEngine;
using System.Collections;
using System;
using ICSharpCode.SharpZipLib.Zip;

public class CRollingNums : MonoBehaviour {
	public UILabel label;
	private TweenColor _tc;
	private int _int_target_value = 0;
	private int _int_cur_value = 0;
	public float duration = 0.3f;
	private int[] _colors = new int[] {
		0xc5c5c5,
		0xdf612a,
		0xdfa62a,
		0xa6df2a,
		0x2adfdd
	};
	
	public void Start(){
		_tc = label.gameObject.GetComponent<TweenColor>();
		_change_text_color(this._int_target_value);
		this._init(this._int_target_value);
	}
	
	public void To(int target_value){
		// Only the upper bound is clamped; e.g. 150 becomes 100, while lower values pass through
		// unchanged.
		target_value = Mathf.Min(target_value, 100);	//max 100
		
		this._int_cur_value = this._int_target_value;
		this._int_target_value = target_value;
	
		_change_text_color(this._int_target_value);
		
		
		if(this.gameObject.activeSelf){	
			this.StopCoroutine(this._to());
			
			this.StartCoroutine(this._to());
		}
	}
	
	public void To(double target){
		this.To(System.Convert.ToInt32(target));
	}
	
	
	private void _init(int value){
		this._int_cur_value = value;
		this.label.text = value.ToString();
	}
	
	private void _change_text_color(int value){
		if(null == this._tc) return;
		
		if(100 > value){
			_tc.enabled = false;
			// value / 20 picks the band: 0 to 19 gives index 0, 45 gives index 2, 99 gives index
			// 4.
			label.color = ColorExtensions.to_color(this._colors[value / 20]);
			label.text = label.text;//update
		}
		else{
			this._tc.enabled = true;
		}
	}
	
	
	private int _get_snapping_value(int value){
		return Convert.ToInt32(value / 20) * 20;
	}
	
	private IEnumerator _to(){
		Debug.Log(label.text);
		float value = this._int_target_value;
		// The start point is parsed from the label text, not _int_cur_value, so a restarted
		// animation continues from the number currently shown.
		float prev_value = float.Parse(label.text);
		float distance = this._abs(prev_value - value);
		
		float limit_time = this.duration;
		while(true){
			yield return null;
			// Each frame moves the full distance scaled by that frame's share of duration; e.g.
			// distance 60, duration 0.3 and a 0.015 s frame move 3.
			float dis = distance * (Time.deltaTime / this.duration);

			prev_value = this._get_moved_value(prev_value, value, dis);
			

			this._int_cur_value = (int)prev_value;
			
			this.label.text = this._int_cur_value.ToString();
			
			if(0 > limit_time){ //time's up
				break;
			}
			limit_time = limit_time - Time.deltaTime;
		}

		// Sets the exact target after the timed loop, since truncation to int and frame timing can
		// leave the shown number short of it.
		this.label.text = this._int_target_value.ToString();
		this.StopCoroutine(this._to());
		yield break;
	}

	private float _abs(float value){
		return value > 0 ? value : -value;
	}
	
	private float _get_moved_value(float _start, float _end, float _distance){
		if(_start == _end) return _end;
		
		float dis_remain = this._abs(_start - _end);
		
		// Returns _end instead of overshooting when the step is larger than what remains.
		if(dis_remain < _distance)return _end;
		
		if(_start < _end)return _start + _distance;
		return _start - _distance;
	}
}
