using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MoonRider
{
    /// <summary>
    /// Shows the score of the life just ended (MRGameModel._newestScore), in cyan when it is a new
    /// best.
    /// </summary>
    public class MoonScoreText : SingletonKTBehavior<MoonScoreText>
    {
        TextMeshPro _text;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "mrscore");
            _text = GetComponent<TextMeshPro>();
            _text.text = string.Empty;
            _text.color = ColorUtils.Clarify(_text.color);
        }

        /// <summary>
        /// Fades in over .5 s and out again from 4.5 s, inside the 6 s the view waits.
        /// </summary>
        public void StartShowing(bool wasBest)
        {
            Routines.Kill(_tag);
            _text.text = MRGameModel.instance._newestScore.ToString();
            _text.color = ColorUtils.Clarify(wasBest ? Color.cyan : Color.white);
            _text.DOFade(1f, .5f).SetId(_tag);
            _text.DOFade(0f, .5f).SetDelay(4.5f).SetId(_tag);
        }
    }
}
