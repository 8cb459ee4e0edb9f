/*
 * `Init` sorts the car sprite above its light and starts a tagged per-frame coroutine. That
 * coroutine moves the object along local x at `_drivingSpeed` units per second.
 */
using UnityEngine;
using MEC;

namespace MoonRider {
public class CarBehavior : KTBehavior {
	public float _drivingSpeed;
	public SpriteRenderer _car;
	public SpriteRenderer _light;
	string _tag;
	public CarBehavior() {
	}

	public void Init(float speed = 3f) {
		_drivingSpeed = speed;
		_car.sortingOrder = 10;
		_light.sortingOrder = 9;
		_tag = Routines.GetTag(this, "upbs");
		Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
	}
	
	// Update is called once per frame
	public void OnEveryFrame() {
		transform.Translate(_drivingSpeed * Time.deltaTime, 0, 0);
	}
}
}
