/*
 * Drives a stems music player's global volume from the fantasy effect's progress, scaled by the
 * sound library's global volume. It stays silent when forced mute is set or the music setting is
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

namespace MoonRider {
	public class MusicStemFantasy : FantasyEffect {
		public bool _isMusic;
		private bool _mutedBecauseMusic;
		public bool _forceMute;
		private string _updateVolumeTag;
		public MinMax _volumeRange;
		private float _currentGlobalVolume;

		private MusicBehavior_Stems _stemBehavior;

		public override void Init() {
			_updateVolumeTag = Routines.GetTag(this, "mustfa");

			if (_isMusic == true && DB.GetPref<bool>(DBKey.SETTINGS_MUSIC_ON, true) == false) {
				_mutedBecauseMusic = true;
			}

			_stemBehavior = gameObject.GetComponent<MusicBehavior_Stems>();
			_stemBehavior.Init();
			_stemBehavior.StartMusic(new Dictionary<string, float>());

			base.Init();

			Timing.RunCoroutine(UpdateVolumeOnStems(), _updateVolumeTag);
		}

		/// <summary>
		/// The volume computed in UpdateEffect is pushed to the stems once a second, so changes
		/// reach the player up to a second late.
		/// </summary>
		IEnumerator<float> UpdateVolumeOnStems() {
			while (true) {
				yield return Timing.WaitForSeconds(1f);

				_stemBehavior.SetGlobalVolume(_currentGlobalVolume);
			}
		}

		public override void UpdateEffect() {
			base.UpdateEffect();

			float temp = _forceMute == true || _mutedBecauseMusic == true ? 0f : GetPercentThroughEffect();

			_currentGlobalVolume = _volumeRange.GetLerped(temp) * SoundLibrary.instance._globalVolume;
		}
	}
}
