using UnityEngine;

namespace MoonRider {
	public class RadioAmbianceFantasy : RadioStemFantasy {
		public AnimationCurve _volumeCurve;
		private float _lerpAmount = 0.01f;

		public override void Init() {
			_source = gameObject.GetComponent<AudioSource>();
			// The first update snaps straight to the target volume, and later ones ease in at 1%
			// per call.
			_lerpAmount = 1;

			UpdateFantasyLevel(0);
			_lerpAmount = 0.01f;
			_source.mute = SoundLibrary.instance._mute;
		}

		public override void UpdateFantasyLevel(float level) {
			float temp = _volumeRange.GetLerped(1 - _volumeCurve.Evaluate(level));
			// The global volume scales the target, so it is applied once rather than compounding
			// on every call.
			temp *= SoundLibrary.instance._globalVolume;
			_source.volume = Mathf.Lerp(_source.volume, temp, _lerpAmount);
		}

	}
}
