/*
 * Fades a sprite from its starting color toward the `_emptyColor` made by `ColorUtils.Clarify`,
 * over and over, for as long as `Show` keeps it running. `Init` must run before `Stop`, `Show` or
 * `UpdateCloseness`. Each coroutine and tween uses one tag, so `Show` and `Stop` cancel whatever
 * was running before.
 */
using UnityEngine;
using System.Collections;
using MEC;
using DG.Tweening;
using System.Collections.Generic;

public class CalibrationGlow : SingletonKTBehavior<CalibrationGlow> {
	Color _oColor;
	Color _emptyColor;


	float _tick = 5f;
	float _oTick;
	SpriteRenderer _renderer;
	MinMax _tickRange;
	string _tag;

	// Use this for initialization
	public void Init () {
		_renderer = GetComponent<SpriteRenderer>();
		_renderer.enabled = true;
		_tag = Routines.GetTag(this, "cg");
		_oColor = _renderer.color;
		_emptyColor = ColorUtils.Clarify(_oColor);
		_renderer.color = _emptyColor;

		_oTick = _tick;
		_tickRange = new MinMax(0.1f, 1f);
		Stop(true);
	}
	
	public void Stop(bool immediately) {
		Routines.Kill(_tag);
		if (immediately) {
			_renderer.color = _emptyColor;
		} else {
			_renderer.DOColor(_emptyColor, _tick).SetId(_tag);
		}
	}

	public void Show() {
		Routines.Kill(_tag);
		Timing.RunCoroutine(GlowRoutine(), _tag);
	}

	public void UpdateCloseness(float percentCloseness) {
		// Scales the base period from `Init` by `_tickRange` sampled at 1 − closeness, so a
		// closeness change shows up at the next loop check.
		_tick = _oTick * _tickRange.GetLerped(1f - percentCloseness);
	}

	IEnumerator<float> GlowRoutine() {
		while (true) {
			_renderer.color = _oColor;
			float counter = 0;
			while (counter < _tick) {
				counter += Time.deltaTime;
				// `Color.Lerp` clamps t, so a final frame where counter passes `_tick` still lands
				// exactly on `_emptyColor`.
				_renderer.color = Color.Lerp(_oColor, _emptyColor, counter / _tick);
				yield return Timing.WaitForOneFrame;
			}
		}
	}
}
