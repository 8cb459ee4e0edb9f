using System.Collections.Generic;
using MEC;
using UnityEngine;

/// <summary>
/// Loops frames on a SpriteRenderer at _fps from Init on. Stop holds the current frame and Play
/// carries on from it; the loop runs under _tag, so pausing the scene's routines pauses it too.
/// </summary>
public class LoopingSprite : KTBehavior
{
    public Sprite[] _frames;
    public float _fps = 12f;
    [HideInInspector] public SpriteRenderer _renderer;

    protected string _tag;
    float _position;
    bool _playing;

    public void Init(Sprite[] frames)
    {
        _frames = frames;
        Init();
    }

    public virtual void Init()
    {
        _renderer = GetComponent<SpriteRenderer>();
        if (_tag == null)
        {
            _tag = Routines.GetTag(this, "loosp");
        }
        else
        {
            Routines.Kill(_tag);
        }
        _position = 0;
        _playing = true;
        ShowFrame();
        Timing.RunCoroutine(Loop(), _tag);
    }

    public void Play()
    {
        _playing = true;
    }

    public void Stop()
    {
        _playing = false;
    }

    /// <summary>
    /// Back to the first frame.
    /// </summary>
    public void Reset()
    {
        _position = 0;
        ShowFrame();
    }

    /// <summary>
    /// How far through the current pass the loop is, from 0 to just under 1.
    /// </summary>
    public float GetPercentFinished()
    {
        if (_frames == null || _frames.Length == 0) return 0;
        return _position / _frames.Length;
    }

    IEnumerator<float> Loop()
    {
        while (true)
        {
            yield return Timing.WaitForOneFrame;
            if (!_playing || _frames == null || _frames.Length == 0) continue;
            // _fps is read every frame, so speeding it up takes hold at once.
            _position = (_position + Time.deltaTime * _fps) % _frames.Length;
            ShowFrame();
        }
    }

    void ShowFrame()
    {
        if (_frames == null || _frames.Length == 0) return;
        _renderer.sprite = _frames[Mathf.FloorToInt(_position) % _frames.Length];
    }
}
