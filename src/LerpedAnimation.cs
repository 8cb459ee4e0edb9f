using UnityEngine;

/// <summary>
/// Shows the frame that matches a progress from 0 to 1: 0 is the first frame and 1 the last.
/// </summary>
public class LerpedAnimation : KTBehavior
{
    public Sprite[] _frames;
    [HideInInspector] public SpriteRenderer _renderer;

    public virtual void Init()
    {
        _renderer = GetComponent<SpriteRenderer>();
        UpdateState(0);
    }

    public void Show(bool show)
    {
        _renderer.enabled = show;
    }

    public virtual void UpdateState(float percent)
    {
        if (_frames == null || _frames.Length == 0) return;
        int frame = Mathf.RoundToInt(Mathf.Clamp01(percent) * (_frames.Length - 1));
        _renderer.sprite = _frames[frame];
    }
}
