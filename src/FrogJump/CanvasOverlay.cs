/*
 * Wraps a UI Image's color. FadeTo tweens the color and keeps the tween; SetColor kills that tween
 * and sets the color at once. Init must run first so the tween id is set.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace FrogJump
{
    public class CanvasOverlay : KTBehavior
    {
        [HideInInspector]
        public Tweener t;
        string _tag;

        public virtual void Init()
        {
            _tag = Routines.GetTag(this, "co");
        }
        public virtual void FadeTo(Color c, float fadeTime)
        {
            if (string.IsNullOrEmpty(_tag)) Debug.LogError("Empty tag!");
            t = GetComponent<Image>().DOColor(c, fadeTime).SetId(_tag);
        }

        public virtual void SetColor(Color c)
        {
            // Without the kill, a running fade would overwrite the color set here.
            if (t != null) t.Kill();
            GetComponent<Image>().color = c;
        }
    }
}
