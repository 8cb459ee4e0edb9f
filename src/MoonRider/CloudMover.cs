/*
 * Moves the object along local x at `_speed` units per second. The coroutine is started by `Init`,
 * waits one frame before each step and has no end condition.
 */
using UnityEngine;
using System.Collections;
using MEC;
using System.Collections.Generic;

namespace MoonRider {
public class CloudMover : KTBehavior {
	float _speed;
	string _tag;
	public CloudMover() {

	}

	public void Init(float speed) {
		_speed = speed;
		_tag = Routines.GetTag(this, "clm");
		Timing.RunCoroutine(Move(), _tag);
	}

	public IEnumerator<float> Move() {
		while (true) {
			yield return Timing.WaitForOneFrame;
			transform.Translate(Time.deltaTime * _speed, 0, 0);
		}
	}
}
}
