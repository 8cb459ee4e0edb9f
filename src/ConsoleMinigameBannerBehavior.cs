/*
 * Shows a short-lived banner with a message, scored by a fraction from 0 to 1. The score sets the
 * banner's color, sound and entry animation, and the banner then fades out and destroys itself.
 * Init must run before Show, because it caches the components and builds _animTag, which tags
 * every tween and coroutine here. Init also gives the banner a random sideways offset and tilt.
 * Show sets the color, fade and sound, adds a zoom-and-punch entry for scores of 0.5 and up, and
 * starts ShowRoutine. ShowRoutine scrolls the border textures and, once _lifetime has passed,
 * fades the group to zero and destroys the object.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ConsoleMinigameBannerBehavior : KTBehavior
{
    public Color _worstColor, _bestColor, _perfectColor;
    public Image _bg;
    RectTransform _banner;
    RawImage _topBanner, _bottomBanner;
    TextMeshProUGUI _message;
    CanvasGroup _group;
    string _animTag;
    
    float _lifetime = 1;


    public void Init()
    {
        _bg = GetComponent<Image>();
        _animTag = Routines.GetTag(this, "cmgbbe");
        _banner = GetComponent<RectTransform>();
        _group = GetComponent<CanvasGroup>();
        _topBanner = transform.Find("Border_top").GetComponent<RawImage>();
        _bottomBanner = transform.Find("Border_bottom").GetComponent<RawImage>();
        _message = transform.Find("Message").GetComponent<TextMeshProUGUI>();
        var rand = Random.value;
        // The loop rerolls while rand is strictly between 0.3 and 0.7, so the banner ends up on
        // the left or right side and never near the middle.
        while (rand > 0.3 && rand < 0.7)
        {
            rand = Random.value;
        }
        // Both branches give the distance from the middle, in the range 0.2 to 0.5. For example,
        // rand 0.8 and rand 0.2 both give 0.3.
        var yRand = rand - 0.5f;
        if (rand < 0.5)
        {
            yRand = 1 - rand - 0.5f;
        }

        // With rand 0.2, x is Lerp(-60, 60, 0.2) = -36 and the tilt is Lerp(45, -45, 0.2) = 27
        // degrees. A yRand of 0.3 moves y by -3.
        var startingOffset = new Vector2(Mathf.Lerp(-60, 60, rand), Mathf.Lerp(0, -10, yRand));
        _banner.anchoredPosition += startingOffset;
        _banner.localEulerAngles += new Vector3(0, 0, Mathf.Lerp(45, -45, rand));
    }

    IEnumerator<float> RainbowText()
    {
        // The loop has no exit of its own. Every 0.125 s it tweens the text toward a new random
        // color.
        while (true)
        {
            _message.DOColor(ColorUtils.Random(0.7f, 1), 0.125f).SetId(_animTag);
            yield return Timing.WaitForSeconds(0.125f);
        }
    }
    
    public void Show(string msg, float percentComplete)
    {
        // The blend stops at t = 0.8, so _bestColor itself is never reached. For example, a score
        // of 0.5 blends 40% of the way. From 0.9 up, the next check replaces the color with
        // _perfectColor.
        _bg.color = Color.Lerp(_worstColor, _bestColor, Mathf.Lerp(0, 0.8f, percentComplete));

        if (percentComplete >= 0.9)
        {
            _bg.color = _perfectColor;
        }

        // Uses exact equality, so only a score of exactly 1 starts the rainbow text.
        if (percentComplete == 1)
        {
            Timing.RunCoroutine(RainbowText(), _animTag);
        }
        
        // The fade-in to 0.8 alpha takes between 0.25 and 0.5 of _lifetime, and higher scores fade
        // in more slowly.
        var fadeMult = Mathf.Lerp(0.25f, 0.5f, percentComplete);
        _group.DOFade(0.8f, fadeMult * _lifetime).SetId(_animTag);
        _message.text = msg;
        
        if (percentComplete < 0.5f)
        {
            SoundLibrary.instance.PlaySound(new SoundParams("chipPickUp2", 0.1f, 0.5f, 1));
        }
        else
        {
            // Maps scores 0.5..1 onto 0..1, which gives a starting zoom of 1x to 2x. For a score
            // of 0.75 the zoom is 1.5x and animTime is 1 * 0.35 * 0.75 = 0.2625 s.
            var percentToMiss = Mathf.InverseLerp(0.5f, 1, percentComplete);
            var zoomToEdges = Mathf.Lerp(1, 2, percentToMiss);
            var animTime = _lifetime * 0.35f * percentComplete;
            _banner.localScale *= zoomToEdges;
            
            // The banner jumps 1 to 10 units in a random direction and then eases back to the
            // position it had before the jump. The second sound plays when it arrives.
            var punchMag = Mathf.Lerp(1, 10, percentComplete);
            var originalPosition = _banner.anchoredPosition;
            var punchBack = (Vector2)(VectorUtils.GetRandomDirections() * punchMag);
            _banner.anchoredPosition += punchBack;

            SoundLibrary.instance.PlaySound(new SoundParams("miss", 0.1f, 0.5f, 1));
            _banner.DOAnchorPos(originalPosition, animTime).SetId(_animTag).SetEase(Ease.InCubic).OnComplete(() =>
            {
                SoundLibrary.instance.PlaySound(new SoundParams("chipPickUp2", 0.1f, 0.5f, 1));
            });
            // The scale tweens to Vector3.one, not back to whatever scale the banner had before
            // the zoom.
            _banner.DOScale(Vector3.one, animTime).SetId(_animTag).SetEase(Ease.InQuad);

            var endVelocity = (VectorUtils.GetRandomDirections() * percentComplete * 5);
            // The punch starts only after the return tween ends, because of SetDelay(animTime). It
            // lasts for half of percentToMiss * _lifetime.
            _banner.DOPunchAnchorPos(endVelocity, (percentToMiss * _lifetime) * 0.5f, 10).SetId(_animTag)
                .SetDelay(animTime).SetEase(Ease.OutCubic);
        }
        
        // Every call to Show starts its own ShowRoutine under the same tag.
        Timing.RunCoroutine(ShowRoutine(percentComplete), _animTag);
    }

    IEnumerator<float> ShowRoutine(float percentComplete)
    {
        var counter = 0f;
        var topStartX = _topBanner.uvRect.x;
        var bottomStartX = _bottomBanner.uvRect.x;
        // killed makes sure the fade-out and Destroy are queued only once. Without it, the fade
        // would be started again on every frame after _lifetime.
        var killed = false;
        while (true)
        {
            if (counter > _lifetime && !killed)
            {
                killed = true;
                _group.DOFade(0, 0.5f).SetId(_animTag).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
            }
            counter += Time.deltaTime;
            yield return Timing.WaitForOneFrame;
            // The two borders scroll their UV x in opposite directions at percentComplete * 20 per
            // second. The offsets build up from the starting UV x and never wrap.
            topStartX += Time.deltaTime * percentComplete * 20;
            bottomStartX -= Time.deltaTime * percentComplete * 20;
            _topBanner.uvRect = new Rect(topStartX, _topBanner.uvRect.y, _topBanner.uvRect.width, _topBanner.uvRect.height);
            _bottomBanner.uvRect = new Rect(bottomStartX, _bottomBanner.uvRect.y, _bottomBanner.uvRect.width, _bottomBanner.uvRect.height);
        }
    }
}
