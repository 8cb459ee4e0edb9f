using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides a UI element between where it stood when the hider was made (shown) and that spot plus
/// the hidden offset (hidden). Its tweens run under a tag of the owner, so they end with it.
/// </summary>
public class ButtonHider
{
    /// <summary>
    /// When set, a shown button keeps pulsing in scale.
    /// </summary>
    public bool _throb;
    /// <summary>
    /// When set, showing overshoots its spot and settles back.
    /// </summary>
    public bool _overshoot = true;
    /// <summary>
    /// Seconds a slide takes.
    /// </summary>
    public float _time = 0.5f;
    public RectTransform _buttonRT;

    Vector2 _shownPos;
    Vector2 _hiddenPos;
    Vector3 _startScale;
    bool _shouldDisableInteractivity;
    string _tag;

    /// <summary>
    /// childPath is found under the owner's transform.
    /// </summary>
    public ButtonHider(string childPath, Vector2 hiddenOffset, MonoBehaviour owner, bool shouldDisableInteractivity = false)
        : this(owner.transform.Find(childPath).GetComponent<RectTransform>(), hiddenOffset, owner)
    {
        _shouldDisableInteractivity = shouldDisableInteractivity;
    }

    public ButtonHider(RectTransform buttonRT, Vector2 hiddenOffset, MonoBehaviour owner)
    {
        _buttonRT = buttonRT;
        _shownPos = buttonRT.anchoredPosition;
        _hiddenPos = _shownPos + hiddenOffset;
        _startScale = buttonRT.localScale;
        _tag = Routines.GetTag(owner, "bthi");
    }

    public void Show(bool show, float delay = 0f, bool immediately = false)
    {
        Routines.Kill(_tag);
        _buttonRT.localScale = _startScale;
        if (_shouldDisableInteractivity)
        {
            SetInteractable(show);
        }

        Vector2 target = show ? _shownPos : _hiddenPos;
        if (immediately)
        {
            _buttonRT.anchoredPosition = target;
            if (show) Throb();
            return;
        }

        Ease ease = show ? (_overshoot ? Ease.OutBack : Ease.OutCubic) : Ease.InCubic;
        var slide = _buttonRT.DOAnchorPos(target, _time).SetEase(ease).SetDelay(delay).SetId(_tag);
        if (show)
        {
            slide.OnComplete(Throb);
        }
    }

    void Throb()
    {
        if (!_throb) return;
        _buttonRT.DOScale(_startScale * 1.1f, 0.5f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId(_tag);
    }

    void SetInteractable(bool interactable)
    {
        CanvasGroup group = _buttonRT.GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.interactable = interactable;
            group.blocksRaycasts = interactable;
        }
        foreach (Button button in _buttonRT.GetComponentsInChildren<Button>())
        {
            button.interactable = interactable;
        }
    }
}
