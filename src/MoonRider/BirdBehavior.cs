/*
 * After `Init`, each `UpdateBehavior` call checks the moon's squared distance. Below 0.8, it fires
 * trigger "do1" or "do2", clears `_updatable` and notifies `MRGameController`.
 */
using UnityEngine;

namespace MoonRider {
public class BirdBehavior : KTBehavior {
	Animator _animator;
	Transform _moon;
	public bool _updatable;
	public BirdBehavior() {

	}
	public void Init() {
		_animator = GetComponent<Animator>();
		_moon = MRVO.instance._moon.transform;
		_updatable = true;
	}
	
	// Update is called once per frame
	public void UpdateBehavior () {
		var dist = Mathf.Abs(Vector3.SqrMagnitude(_moon.position - transform.position));
		if (dist < 0.8f) {
			// The integer `Random.Range` excludes its upper bound, so this is 1 or 2.
			var doRandom = Random.Range(1, 3);
			_animator.SetTrigger("do" + doRandom);
			_updatable = false;
			MRGameController.instance.OnSurprisedBird();
		}
	}
}
}
