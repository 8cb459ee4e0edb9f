/*
 * Registers itself with `MRGameModel`, and on each `UpdateParallax` moves along x by its type's
 * parallax speed × car speed per second.
 */
using UnityEngine;

namespace MoonRider {
public class BuiltObjectParallaxer : KTBehavior {
	float _objSpeed;
	public BuiltObjectParallaxer() {

	}

	public void Init(MRObjectType t) {
		_objSpeed = MRGameModel.instance.GetParallaxSpeedFromType(t);
		MRGameModel.instance.NewBuiltObjectParallaxer(this);
	}

	public void UpdateParallax(float carSpeed) {
		transform.Translate(_objSpeed * Time.deltaTime * carSpeed, 0, 0);
	}
}
}
