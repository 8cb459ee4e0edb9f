/*
 * Shows the end-of-round banner. Init finds the two overlays by object name and initialises them,
 * parks the text two screen widths off to the left, and clears both overlays. Enter chooses the
 * win or lose color and a random phrase. It fades the underlay to half alpha in half the fade time
 * and the stripe to full color, then slides the text in with an overshoot and finishes with a
 * horizontal punch shake.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

namespace FrogJump
{
    public class FinishTextBehavior : KTBehavior
    {
        RectTransform _rt;

        CanvasOverlay _finishUnderlay;
        CanvasOverlay _finishStripe;

        public Color _winColor;
        public Color _loseColor;

        string _tag;
        [HideInInspector]
        public float _fadeTime = 1;

        public void Init()
        {
            _finishStripe = GameObject.Find("FinishStripe").GetComponent<CanvasOverlay>();
            _finishUnderlay = GameObject.Find("FinishUnderlay").GetComponent<CanvasOverlay>();

            _finishStripe.Init();
            _finishUnderlay.Init();

            _tag = Routines.GetTag(this, "ftb");

            _rt = GetComponent<RectTransform>();
            Vector2 pos = _rt.anchoredPosition;
            // Two screen widths to the left keeps the text offscreen whatever its width.
            pos.x = -Screen.width * 2;
            _rt.anchoredPosition = pos;

            GetComponent<TextMeshProUGUI>().enabled = true;
            _finishUnderlay.SetColor(Color.clear);
            _finishStripe.SetColor(Color.clear);
        }

        public void Enter(bool won = false)
        {
            Color color = won ? _winColor : _loseColor;
            // Setting the color first kills any earlier fade and gives the new fade a known
            // starting color.
            _finishStripe.SetColor(color.Clarify());
            _finishUnderlay.SetColor(color.Clarify());
            // Multiplying by (1, 1, 1, 0.5) halves only the alpha.
            _finishUnderlay.FadeTo(color * new Color(1, 1, 1, 0.5f), _fadeTime * 0.5f);
            _finishStripe.FadeTo(color, _fadeTime);

            string[] phrases = won ? FJVO.instance._wonPhrases : FJVO.instance._lostPhrases;
            // Random.Range with ints excludes the upper bound, so every index is valid, but an
            // empty phrase array would throw.
            string phrase = phrases[Random.Range(0, phrases.Length)];
            GetComponent<TextMeshProUGUI>().text = phrase;
            _rt.DOAnchorPosX(0.0f, 1f).SetEase(Ease.OutBack).OnComplete(ShakeX).SetId(_tag);
        }

        void ShakeX()
        {
            _rt.DOPunchPosition(new Vector3(-5, 0, 0), 0.5f, 10, 1).SetEase(Ease.OutCubic).SetId(_tag);
        }
    }
}
