using System.Collections.Generic;
using MEC;
using UnityEngine;

/// <summary>
/// Plays a given run of frames on this object's SpriteRenderer. An fps of -666 means this
/// animator's own _fps; loops below 1 play endlessly, and after the last pass the final frame
/// stays up.
/// </summary>
public class AnimatedSprite : KTBehavior
{
    public float _fps = 12f;

    SpriteRenderer _renderer;
    string _tag;

    public void Init()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _tag = Routines.GetTag(this, "ansp");
    }

    public void Play(Sprite[] frames, int loops, float fps)
    {
        Routines.Kill(_tag);
        if (frames == null || frames.Length == 0) return;
        // The given fps is for this run only; _fps stays the default.
        float runFps = fps == -666 ? _fps : fps;
        Timing.RunCoroutine(Animate(frames, loops, runFps), _tag);
    }

    public void Stop()
    {
        Routines.Kill(_tag);
    }

    IEnumerator<float> Animate(Sprite[] frames, int loops, float fps)
    {
        int passes = 0;
        while (true)
        {
            for (int i = 0; i < frames.Length; i++)
            {
                _renderer.sprite = frames[i];
                yield return Timing.WaitForSeconds(1f / fps);
            }
            passes++;
            if (loops > 0 && passes >= loops) yield break;
        }
    }
}
