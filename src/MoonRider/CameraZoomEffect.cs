/*
 * Scales this `RectTransform` from its starting scale toward that scale × `_finishSize` as the
 * `FantasyEffect` progresses.
 */
using UnityEngine;

namespace MoonRider {
public class CameraZoomEffect : FantasyEffect {
	RectTransform _scaledObj;
	Vector3 _startVector;
	Vector3 _finishVector;
	public float _finishSize;
	public CameraZoomEffect() {

	}
	public override void Init () {
		_scaledObj = GetComponent<RectTransform>();
		_startVector = _scaledObj.localScale;
		// `_finishSize` must be set before `Init`. For example, 1.5 on a scale of 1 ends at 1.5.
		_finishVector = _startVector * _finishSize;
		base.Init();
	}
	
	public override void UpdateEffect() {
		base.UpdateEffect();
		var percent = GetPercentThroughEffect(false);
		_scaledObj.localScale = Vector3.Lerp(_startVector, _finishVector, percent);
	}
}
}
