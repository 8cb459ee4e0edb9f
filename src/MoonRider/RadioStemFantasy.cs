/*
 * Shapes one radio stem by fantasy level: volume follows a curve and range, while pitch and filter
 * cutoffs sweep with the level.
 */
using UnityEngine;

namespace MoonRider {
	public class RadioStemFantasy : KTBehavior {
		private AudioLowPassFilter _lowPass;
		private AudioHighPassFilter _highPass;

		private MinMax _lowPassRange;
		private MinMax _highPassRange;
		private MinMax _pitchRange;

		public AudioSource _source;
		public AnimationCurve _volume;
		public MinMax _volumeRange;
		private bool _mutedBecauseMusic;

		public virtual void Init() {
			bool t = DB.GetPref<bool>(DBKey.SETTINGS_MUSIC_ON, true);

			if (t == false) {
				_mutedBecauseMusic = true;
			}

			_source = gameObject.GetComponent<AudioSource>();
			_lowPass = gameObject.GetComponent<AudioLowPassFilter>();
			_highPass = gameObject.GetComponent<AudioHighPassFilter>();

			_pitchRange = new MinMax(0.95f, 1f);
			// As the level goes from 0 to 1, the high-pass cutoff falls from 800 to 0 and the
			// low-pass rises from 900 to 14000, widening the band that passes.
			_highPassRange = new MinMax(800, 0);
			_lowPassRange = new MinMax(900, 14000);

			_source.mute = SoundLibrary.instance._mute;
			UpdateFantasyLevel(0);
		}

		public virtual void UpdateFantasyLevel(float level) {
			_source.volume = _volumeRange.GetLerped(_volume.Evaluate(level));
			_source.volume *= SoundLibrary.instance._globalVolume;

			// Muting only zeroes volume; pitch and filters still track the level.
			if (_mutedBecauseMusic == true) {
				_source.volume = 0f;
			}

			_source.pitch = _pitchRange.GetLerped(level);

			_lowPass.cutoffFrequency = _lowPassRange.GetLerped(level);
			_highPass.cutoffFrequency = _highPassRange.GetLerped(level);
		}
	}
}
