/*
 * Plays a TV switch-off effect over a screenshot of the main camera view. TurnOffTV captures the
 * screen, jiggles the image until the capture arrives, then squeezes it to a thin line while a
 * white overlay flashes, and finally invokes the caller's callback. Init must run first; every
 * coroutine and tween here shares one tag, which TurnOffTV passes to Routines.Kill before
 * starting.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class TVScreenAnimator: KTBehavior {

    private CanvasGroup _group;
    private Image _tvImage;
    private Image _tvImageWhite;
    private RectTransform _tvImageRT;
    private bool _waitingForScreenshot;
    private ScreenshotHandler _handler;
    public float _sec = 0.25f;
    private string _tag;
    private Vector2 _thinDelta;
    private Camera _mainCam;


    public void Init() {
        _group = GetComponent<CanvasGroup>();
        _tvImage = transform.Find("TVImage").GetComponent<Image>();
        _tvImageRT = _tvImage.GetComponent<RectTransform>();
        _tvImageWhite = _tvImageRT.Find("White").GetComponent<Image>();
        _handler = GetComponent<ScreenshotHandler>();
        _handler.Init();
        _tag = Routines.GetTag(this, "tvsa");
        _mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        // The size the image collapses to at the end of the squeeze.
        _thinDelta = TransformUtils.GetSizeDelta(new Vector2(1, 1), _tvImageRT);
    }

    public void TurnOffTV(System.Action cb, bool whiteImmediately = false) {
        Routines.Kill(_tag);
        Timing.RunCoroutine(TurnOffTVRoutine(cb, whiteImmediately), _tag);
    }

    public void SetWhiteImage(Sprite s) {
        _tvImageWhite.sprite = s;
    }

    IEnumerator<float> JiggleScreenshotRoutine() {
        var img = _tvImageRT.GetComponent<Image>();
        while(true) {
            var dir = VectorUtils.GetRandomDirections();
            dir.z = 1;
            img.transform.localScale = dir;
            // Negative infinity makes MEC resume next frame; the loop has no exit of its own.
            yield return float.NegativeInfinity;
        }
    }

    IEnumerator<float> TurnOffTVRoutine(System.Action cb, bool whiteImmediately = false) {
        _waitingForScreenshot = true;
        _handler.TakeScreenshot(Screen.width, Screen.height, _mainCam, ChangeSprite);
        Timing.RunCoroutine(JiggleScreenshotRoutine(), _tag);
        while(_waitingForScreenshot) yield return float.NegativeInfinity;
        _group.alpha = 1;
        _tvImageWhite.color = new Color(1, 1, 1, whiteImmediately ? 1 : 0);
        // With _sec at 0.25, height shrinks from 0 to 0.25 s and width from 0.25 to 0.5 s; the
        // overlay whitens from 0.125 to 0.375 s, then hides the screenshot, and fades out from 0.5
        // to 0.75 s.
        _tvImageRT.DOSizeDelta(new Vector2(_tvImageRT.sizeDelta.x, _thinDelta.y), _sec).SetEase(Ease.InCubic).SetId(_tag);
        _tvImageRT.DOSizeDelta(new Vector2(_thinDelta.x, _thinDelta.y), _sec).SetEase(Ease.OutQuart).SetDelay(_sec).SetId(_tag);
        _tvImageWhite.DOColor(Color.white, _sec).SetDelay(_sec * 0.5f).SetId(_tag).OnComplete(() => _tvImage.enabled = false);
        _tvImageWhite.DOFade(0, _sec).SetDelay(_sec * 2).SetId(_tag);
        // The callback fires when the squeeze ends, before the white fade-out finishes.
        yield return Timing.WaitForSeconds(_sec * 2);
        cb();
    }

    private void ChangeSprite(Texture2D screenshot) {
        var s = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.height), Vector2.one * 0.5f);
        _tvImage.sprite = s;
        _waitingForScreenshot = false;
    }
}
