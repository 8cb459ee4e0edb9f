/*
 * Fires a UnityEvent when the moon comes near this hidden probe while the moon is alive, checking
 * from a slow-update routine.
 */
using UnityEngine;
using UnityEngine.Events;
using MEC;

namespace MoonRider {
	public class ProbeCollisionDetector : KTBehavior {
		private float _detectionDistance = 0.05f;
		private string _tag;
		private bool _detected;
		private Transform _moon;
		public UnityEngine.Events.UnityEvent _action;
		public bool _consumeable;

		public void Init(UnityEvent action) {
			_action = action;
			gameObject.GetComponent<SpriteRenderer>().enabled = false;
			_tag = Routines.GetTag(this, "sexde");

			_moon = GameObject.Find("Moon").transform;

			Timing.RunCoroutine(TimeUtils.DoSlowUpdate(OnEveryFrame, this), _tag);
		}

		private void OnEveryFrame() {
			// _detectionDistance is compared with squared distance, so it triggers inside about
			// 0.22 units and re-arms only beyond about 0.32; one pass fires once.
			float distFromMoon = Mathf.Abs(Vector3.SqrMagnitude(transform.position - _moon.position));

			if (_detected == true) {
				if (distFromMoon > _detectionDistance * 2) {
					_detected = false;
				}
			}
			else {
				if (distFromMoon < _detectionDistance) {
					if (MRGameModel.instance._currMoonState == MoonState.ALIVE) {
						_detected = true;
						_action.Invoke();

						// A consumable probe stops its routine after the first trigger.
						if (_consumeable == true) {
							Routines.Kill(_tag);
						}
					}
				}
			}
		}
	}
}
