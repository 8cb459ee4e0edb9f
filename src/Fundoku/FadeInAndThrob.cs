/*
 * Fades a canvas group in, pulses its scale, then fades it out again, turning input on and off.
 * Init must run before Show so every tween carries the tag. In Show, the ten half-second yoyo
 * scale loops last 5s and end back at the start scale, which matches the 5s delay before the
 * fade-out; input is disabled when the fade-out starts.
 */
using UnityEngine;
using MEC;
using DG.Tweening;
using TMPro;

namespace Fundoku {
    public class FadeInAndThrob : KTBehavior {
        string _tag;
        public void Init() {
            _tag = Routines.GetTag(this, "FadeInAndThrob");
        }

        public void MakeInteractable() {
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = true;
            cg.blocksRaycasts = true;
        }

        public void MakeUnInteractable() {
            var cg = GetComponent<CanvasGroup>();
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }

        public void Show() {
            var cg = GetComponent<CanvasGroup>();
            var r = GetComponent<RectTransform>();

            MakeInteractable();

            cg.DOFade(1, 1).SetId(_tag).OnComplete(MakeInteractable);
            r.DOScale(1.05f, .5f).SetEase(Ease.InOutCubic).SetLoops(10, LoopType.Yoyo).SetId(_tag);
            cg.DOFade(0, 1).SetDelay(5).SetId(_tag).OnStart(MakeUnInteractable);
        }
    }
}
