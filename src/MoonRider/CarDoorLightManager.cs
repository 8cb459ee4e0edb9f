/*
 * `CarComing` cancels any running sequence, fades the `CanvasGroup` in, then fades it out. `Init`
 * must come first, since it sets alpha to 0 and creates the tag.
 */
using UnityEngine;
using System.Collections;
using MEC;
using System.Collections.Generic;
using DG.Tweening;

namespace MoonRider {
public class CarDoorLightManager : SingletonKTBehavior<CarDoorLightManager> {

	CanvasGroup _group;
	float _maxAlpha = 1f;
	float _warmupTime = 2f;
	string _tag;
	public CarDoorLightManager() {
	}

	public void Init() {
		_group = GetComponent<CanvasGroup>();
		_group.alpha = 0f;
		_tag = Routines.GetTag(this, "cdlm");
	}

	public IEnumerator<float> DoLightAnimation(float speed) {
		_group.DOFade(_maxAlpha, speed * _warmupTime).SetId(_tag);
		yield return Timing.WaitForSeconds(speed * _warmupTime);
		// `speed` multiplies durations, so larger values are slower. For example, speed 1 gives a
		// 2 s fade-in and a 0.5 s fade-out.
		_group.DOFade(0f, speed * 1f * 0.5f).SetId(_tag);
	}

	public void CarComing(float speed = 1f) {
		Routines.Kill(_tag);
		Timing.RunCoroutine(DoLightAnimation(speed), _tag);
	}
}
}
