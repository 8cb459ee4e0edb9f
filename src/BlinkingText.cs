using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Blinks a TextMeshPro or TextMeshProUGUI by fading it out and back in, endlessly. Init again
/// restarts the blink from fully shown.
/// </summary>
public class BlinkingText : KTBehavior
{
    public float _blinkTime = 0.5f;

    string _tag;

    public void Init()
    {
        if (_tag == null)
        {
            _tag = Routines.GetTag(this, "blite");
        }
        Routines.Kill(_tag);

        TMP_Text text = GetComponent<TextMeshPro>();
        if (text == null) text = GetComponent<TextMeshProUGUI>();
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
        text.DOFade(0f, _blinkTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId(_tag);
    }
}
