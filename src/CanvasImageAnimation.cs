using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays frames on a UI Image at _fps, forwards or in reverse, for _loops passes (below 1 means
/// endlessly). After its last pass the final frame stays up.
/// </summary>
public class CanvasImageAnimation : KTBehavior
{
    public Sprite[] _frames;
    public float _fps = 12f;
    public int _loops = -1;
    public bool _reverse;
    [HideInInspector] public Image _image;

    string _tag;

    public void Init(string tagPrefix)
    {
        _image = GetComponent<Image>();
        _tag = Routines.GetTag(this, tagPrefix);
        if (_frames != null && _frames.Length > 0)
        {
            _image.sprite = _frames[0];
        }
    }

    /// <summary>
    /// Starts again from the first frame (the last, when reversed).
    /// </summary>
    public void Play()
    {
        Routines.Kill(_tag);
        if (_frames == null || _frames.Length == 0) return;
        Timing.RunCoroutine(Animate(), _tag);
    }

    /// <summary>
    /// Stops on the frame showing now.
    /// </summary>
    public void Pause()
    {
        Routines.Kill(_tag);
    }

    public void Show(bool show)
    {
        _image.enabled = show;
    }

    IEnumerator<float> Animate()
    {
        int passes = 0;
        while (true)
        {
            for (int i = 0; i < _frames.Length; i++)
            {
                _image.sprite = _frames[_reverse ? _frames.Length - 1 - i : i];
                // Read every frame, so a change to _fps takes hold at once.
                yield return Timing.WaitForSeconds(1f / _fps);
            }
            passes++;
            if (_loops > 0 && passes >= _loops) yield break;
        }
    }
}
