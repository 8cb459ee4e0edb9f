/*
 * Plays a looping "rush" sound whose volume and pitch follow how far the camera moved since the
 * previous frame. Init starts the sound, records the camera's position and schedules OnEveryFrame
 * as a per-frame coroutine. That coroutine reads the camera and the sound, so Init must run first.
 * SetVolume only sets a target scale, which each frame eases toward.
 */
using UnityEngine;
using MEC;

namespace LivingRoom {
    public class CameraRushSoundManager : SingletonKTBehavior<CameraRushSoundManager> {

        string _tag;
        MinMax _volumeRange = new MinMax(0, 0.25f);
        MinMax _pitchRange = new MinMax(0.8f, 1);
        /// <summary>
        /// This per-frame camera displacement is where volume and pitch reach the top of their
        /// ranges.
        /// </summary>
        float _maxMagnitude = 0.25f;
        float _idealVolumePercent = 1;
        float _realVolumePercent = 0;
        PlayingSound _rushSound;
        Transform _camera;
        Vector3 _prevPosition;

        public void Init(Transform camera) {
            _tag = Routines.GetTag(this, "camerarushSoundManager");
            _rushSound = SoundLibrary.instance.PlaySound(new SoundParams(1, 0, "rush", -1, false));
            _camera = camera;
            _prevPosition = _camera.position;
            // The coroutine carries the tag so Timing can find the per-frame update by it.
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        public void SetVolume(float percent) {
            _idealVolumePercent = percent;
        }

        public void OnEveryFrame() {
            // Closes 5% of the remaining gap each frame, so a SetVolume change fades in over many
            // frames.
            _realVolumePercent = Mathf.Lerp(_realVolumePercent, _idealVolumePercent, 0.05f);
            float magnitude = Mathf.Abs((_camera.position - _prevPosition).magnitude);
            // The cap keeps magnitude / _maxMagnitude in 0..1. For example, a move of 0.1 gives
            // 0.4.
            magnitude = Mathf.Clamp(magnitude, 0, _maxMagnitude);
            _prevPosition = _camera.position;

            float previousVolume = _rushSound._source.volume;
            float previousPitch = _rushSound._source.pitch;

            float idealVolume = _volumeRange.GetLerped(magnitude / _maxMagnitude) * _realVolumePercent;
            float idealPitch = _pitchRange.GetLerped(magnitude / _maxMagnitude);
            // Moving a quarter of the way to the target each frame smooths out sudden camera
            // jumps.
            _rushSound.SetVolume(Mathf.Lerp(previousVolume, idealVolume, 0.25f));
            _rushSound.SetPitch(Mathf.Lerp(previousPitch, idealPitch, 0.25f));
        }

    }
}
