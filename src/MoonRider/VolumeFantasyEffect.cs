using UnityEngine;

namespace MoonRider
{
    public class VolumeFantasyEffect : FantasyEffect
    {
        public bool _isMusic;
        private bool _mutedBecauseMusic;
        public bool _forceMute;

        private AudioSource _source;
        public MinMax _volumeRange;

        private float _lerpAmount = 0.01f;
        public override void Init()
        {
            // Music is judged once, at Init; changing the setting later has no effect until Init
            // runs again.
            if (_isMusic && !DB.GetPref(DBKey.SETTINGS_MUSIC_ON, true))
            {
                _mutedBecauseMusic = true;
            }
            _source = GetComponent<AudioSource>();
            base.Init();
            // Starts silent so the lerp fades sound in rather than popping.
            _source.volume = 0f;
        }

        public override void UpdateEffect()
        {
            base.UpdateEffect();
            var per = _forceMute || _mutedBecauseMusic ? 0f : GetPercentThroughEffect();
            // Each frame moves 1% toward the target, so the change is gradual and depends on frame
            // rate.
            // The global volume scales the target, so the volume settles at the scaled target.
            _source.volume = Mathf.Lerp(_source.volume, _volumeRange.GetLerped(per) * SoundLibrary.instance._globalVolume, _lerpAmount);
        }
    }
}
