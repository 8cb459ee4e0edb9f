/*
 * Drives a UI button that sits at its layout x when shown and slides to an offset x when hidden,
 * cycling through a sprite list while shown. Init caches components and positions and must run
 * first. ShowButton and HideButton both go through OnChangeState, which passes the frame
 * coroutine's tag to Routines.Kill and resets to the first sprite, so each state change starts
 * from a fresh frame loop. Panel fades are handed to the parent's UIFader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

namespace TroubleCat
{
    public class CatButton : KTBehavior
    {
        public Sprite[] _showSprites;
        public float _fps = 3;
        int _currSpriteNdx;
        public string _name;
        public float _hideX;
        public float _hideTime;
        float _panelFadeTime = 0.5f;

        Button _butt;
        Image _renderer;
        RectTransform _rt;
        float _showX;
        string _tag;
        UIFader _panelFader;

        public void Init()
        {
            _tag = Routines.GetTag(this, "catbutt");
            _renderer = GetComponent<Image>();
            _rt = GetComponent<RectTransform>();
            _butt = GetComponent<Button>();
            _panelFader = transform.parent.GetComponent<UIFader>();

            _showX = _rt.anchoredPosition.x;
            // _hideX starts as an offset and becomes an absolute x here: a show x of 100 and an
            // offset of 50 give a hidden x of 150. A second Init call would add the offset again.
            _hideX += _showX;

            OnChangeState();
        }
        public void HideButton()
        {
            OnChangeState();

            _butt.enabled = false;
            var newPos = new Vector2(_hideX, _rt.anchoredPosition.y);
            _rt.anchoredPosition = newPos;
        }
        public void FadePanelTo(float newAlpha, bool immediately = false)
        {
            _panelFader.FadeTo(newAlpha, immediately, _panelFadeTime, true);
        }
        public void ShowButton()
        {
            OnChangeState();
            _butt.enabled = true;
            // The coroutine runs under this button's tag so the next OnChangeState can stop it.
            Timing.RunCoroutine(AnimateButton(), _tag);

            var newPos = new Vector2(_showX, _rt.anchoredPosition.y);
            _rt.anchoredPosition = newPos;
        }
        void OnChangeState()
        {
            _butt.enabled = false;
            Routines.Kill(_tag);
            _currSpriteNdx = 0;
            // Requires at least one sprite in _showSprites.
            _renderer.sprite = _showSprites[0];
        }
        IEnumerator<float> AnimateButton()
        {
            if (_fps == 0)
            {
                print("FPS cannot be zero.");
                yield break;
            }

            while (true)
            {
                // The index advances before drawing, so the first frame set after the reset is
                // index 1, or 0 again with a single sprite. At 3 fps each frame lasts 1/3 s.
                GetNextSpriteNdx();
                _renderer.sprite = _showSprites[_currSpriteNdx];
                yield return Timing.WaitForSeconds(1.0f / _fps);
            }
        }
        void GetNextSpriteNdx()
        {
            _currSpriteNdx++;
            if (_currSpriteNdx >= _showSprites.Length)
            {
                _currSpriteNdx = 0;
            }
        }
    }
}
