/*
 * Plays the clouds' enter animation on death and exit on respawn, and destroys itself when
 * OnFinishExiting is called.
 */
using UnityEngine;

namespace MoonRider {
	public class RespawnClouds : SingletonKTBehavior<RespawnClouds> {
		public Transform _moonRespawnPoint;
		private Animator _animator;

		public void Init() {
			_animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Clearing both triggers first stops a pending trigger from firing after the new one.
		/// </summary>
		public void NewAction() {
			_animator.ResetTrigger("enter");
			_animator.ResetTrigger("exit");
		}

		public void OnDie(float speed) {
			NewAction();
			_animator.SetTrigger("enter");
		}

		public void OnRespawn() {
			NewAction();
			_animator.SetTrigger("exit");
		}

		public void OnFinishExiting() {
			Destroy(this.gameObject);
		}
	}
}
