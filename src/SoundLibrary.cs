using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the scene's clips by name and plays each sound through its own AudioSource on this
/// object. A sound that has played its loops is stopped and its source removed; loops of -1 (or
/// any value below 1) play until killed.
/// </summary>
public class SoundLibrary : SingletonKTBehavior<SoundLibrary>
{
    public AudioClip[] _clips;
    public bool _mute;
    public bool _debugSounds;
    public float _globalVolume = 1;

    Dictionary<string, AudioClip> _library = new Dictionary<string, AudioClip>();
    List<PlayingSound> _playing = new List<PlayingSound>();

    void Log(object msg)
    {
        if (!_debugSounds) return;
        print("SOUNDS: " + msg);
    }

    /// <summary>
    /// Adds the inspector clips to whatever was already added, so modal sounds added before Init
    /// are kept.
    /// </summary>
    public void Init()
    {
        int added = 0;
        if (_clips != null)
        {
            foreach (AudioClip clip in _clips)
            {
                if (AddSound(clip)) added++;
            }
        }
        Log("Init added " + added + " clips, holding " + _library.Count + ".");
    }

    /// <summary>
    /// Clips are held by name; false when a clip of that name is already held.
    /// </summary>
    public bool AddSound(AudioClip clip)
    {
        if (clip == null || _library.ContainsKey(clip.name)) return false;
        _library.Add(clip.name, clip);
        return true;
    }

    public AudioClip FindClip(string name)
    {
        AudioClip clip;
        if (name != null && _library.TryGetValue(name, out clip)) return clip;
        Debug.LogWarning("SOUNDS: No clip called " + name + " in the library.");
        return null;
    }

    public void SetGlobalVolume(float volume)
    {
        _globalVolume = volume;
        foreach (PlayingSound ps in _playing)
        {
            ps.ApplyVolume();
        }
    }

    public void TweenGlobalVolume(float to, float seconds)
    {
        DOTween.Kill(this);
        DOTween.To(() => _globalVolume, SetGlobalVolume, to, seconds).SetId(this);
    }

    public PlayingSound PlaySound(string name)
    {
        return PlaySound(new SoundParams(name));
    }

    public PlayingSound PlaySound(string name, float pitchVariance)
    {
        return PlaySound(new SoundParams(name, pitchVariance));
    }

    /// <summary>
    /// A name the library does not hold gives a handle with no source, which plays nothing.
    /// </summary>
    public PlayingSound PlaySound(SoundParams soundParams)
    {
        AudioClip clip = FindClip(soundParams._name);
        if (clip == null)
        {
            return new PlayingSound(this, null, null, soundParams);
        }

        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.pitch = soundParams._pitch;
        source.loop = soundParams._loops != 1;
        source.mute = _mute;

        PlayingSound ps = new PlayingSound(this, source, clip, soundParams);
        ps.ApplyVolume();
        source.Play();
        _playing.Add(ps);
        Log("Playing " + soundParams);
        return ps;
    }

    public void KillSoundImmediately(PlayingSound ps)
    {
        if (ps == null) return;
        DOTween.Kill(ps);
        _playing.Remove(ps);
        if (ps._source != null)
        {
            ps._source.Stop();
            Destroy(ps._source);
        }
        ps._source = null;
    }

    /// <summary>
    /// Counts how far each finite sound has played, scaled by its pitch, and ends it after its
    /// last loop.
    /// </summary>
    void Update()
    {
        for (int i = _playing.Count - 1; i >= 0; i--)
        {
            PlayingSound ps = _playing[i];
            if (ps._source == null)
            {
                _playing.RemoveAt(i);
                continue;
            }
            if (ps._soundParams._loops < 1) continue;
            ps._playedSeconds += Time.unscaledDeltaTime * Mathf.Abs(ps._source.pitch);
            if (ps._playedSeconds >= ps._clip.length * ps._soundParams._loops)
            {
                KillSoundImmediately(ps);
            }
        }
    }

    public override void OnDestroy()
    {
        DOTween.Kill(this);
        foreach (PlayingSound ps in _playing)
        {
            DOTween.Kill(ps);
        }
        base.OnDestroy();
    }
}

/// <summary>
/// A handle on one sound played by the SoundLibrary. Its source is null once the sound has ended
/// or was never found, and every call then does nothing.
/// </summary>
public class PlayingSound
{
    const float KillFadeSeconds = 0.1f;

    public AudioSource _source;
    public AudioClip _clip;
    public SoundParams _soundParams;
    internal float _playedSeconds;

    SoundLibrary _library;
    bool _usesGlobalVolume = true;
    Tween _volumeTween;
    Tween _pitchTween;

    internal PlayingSound(SoundLibrary library, AudioSource source, AudioClip clip, SoundParams soundParams)
    {
        _library = library;
        _source = source;
        _clip = clip;
        _soundParams = soundParams;
    }

    internal void ApplyVolume()
    {
        if (_source == null) return;
        _source.volume = _soundParams._volume * (_usesGlobalVolume ? _library._globalVolume : 1f);
    }

    public void SetVolume(float volume)
    {
        _soundParams._volume = volume;
        ApplyVolume();
    }

    public void SetPitch(float pitch)
    {
        _soundParams._pitch = pitch;
        if (_source == null) return;
        _source.pitch = pitch;
    }

    /// <summary>
    /// Without the global volume the source is driven straight to the value, for callers that
    /// scale their own volumes.
    /// </summary>
    public void TweenVolume(float volume, float seconds, bool useGlobalVolume = true)
    {
        if (_source == null) return;
        _usesGlobalVolume = useGlobalVolume;
        if (_volumeTween != null) _volumeTween.Kill();
        _volumeTween = DOTween.To(() => _soundParams._volume, SetVolume, volume, seconds).SetId(this);
    }

    public void TweenPitch(float pitch, float seconds)
    {
        if (_source == null) return;
        if (_pitchTween != null) _pitchTween.Kill();
        _pitchTween = DOTween.To(() => _soundParams._pitch, SetPitch, pitch, seconds).SetId(this);
    }

    /// <summary>
    /// Fades the sound out briefly, then has the library remove it.
    /// </summary>
    public void Kill()
    {
        if (_source == null)
        {
            _library.KillSoundImmediately(this);
            return;
        }
        DOTween.Kill(this);
        DOTween.To(() => _soundParams._volume, SetVolume, 0f, KillFadeSeconds).SetId(this)
            .OnComplete(() => _library.KillSoundImmediately(this));
    }
}
