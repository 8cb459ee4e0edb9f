/*
 * Plays the title intro on a canvas. Init parks the pieces, and Enter runs EnterRoutine, which
 * slides the title in, fades in a random subtitle, holds, sends everything off-screen and then
 * calls FJGameController.OnFinishIntro. Init must run before Enter. All tweens and the coroutine
 * share one tag.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FrogJump
{
    public class TitleMoveIn : SingletonKTBehavior<TitleMoveIn>
    {
        private RectTransform _titleText1;
        private TextMeshProUGUI _titleText2;
        private RectTransform _titleBar;
        private string _tag;

        /// <summary>
        /// Twice the screen width, so a title shifted by it sits fully off-screen on either side.
        /// </summary>
        private float _offset = Screen.width * 2;
        private float _speed = 1f;

        public void Init() 
        {
            _tag = Routines.GetTag(this, "TMI");

            GetComponent<CanvasGroup>().alpha = 1f;


            _titleText1 = transform.Find("TitleText1").GetComponent<RectTransform>();
            _titleText2 = transform.Find("TitleText2").GetComponent<TextMeshProUGUI>();
            _titleBar = transform.Find("TitleBar").GetComponent<RectTransform>();

            // Starts the title off to the left; EnterRoutine slides it to anchored x 0.
            _titleText1.anchoredPosition += new Vector2(-_offset, 0f);
            _titleText2.color = ColorUtils.Clarify(_titleText2.color);
        }

        public void Enter() 
        {
            Timing.RunCoroutine(EnterRoutine(), _tag);
        }

        public IEnumerator<float> EnterRoutine() 
        {
            // With _speed 1 the frog is held for 5 seconds, covering most of the roughly 6 second
            // intro.
            SingletonKTBehavior<FJGameModel>.instance.PreventFrogFromLeavingIsland(_speed * 5f);
            yield return Timing.WaitForSeconds(0.5f);

            _titleText1.DOAnchorPosX(0f, _speed)
                            .SetEase(Ease.OutBack)
                            .SetId(_tag);

            // The fade waits one _speed before starting, so the subtitle text set just below is
            // already in place when it shows.
            _titleText2.DOFade(0.75f, _speed)
                            .SetDelay(_speed)
                            .SetId(_tag);

            


            // Integer Range excludes 22, so the keys run from FJ_SUBTITLES_1 to FJ_SUBTITLES_21.
            _titleText2.text = SingletonMonoBehavior<Translation>.instance.Get("FJ_SUBTITLES_" + Random.Range(1,22));

            // Timeline with _speed 1: the slide-in runs from 0.5 to 1.5 seconds, the subtitle fade
            // from 1.5 to 2.5, the exit begins at 4.5, and OnFinishIntro comes at 6.
            yield return Timing.WaitForSeconds(_speed * 4f);

            _titleBar.DOAnchorPosX(-_offset, _speed)
                            .SetEase(Ease.InBack)
                            .SetId(_tag);

            _titleBar.GetComponent<Image>().DOFade(0f, _speed)
                            .SetEase(Ease.InQuint)
                            .SetId(_tag);

            // Leaves to the right, the side opposite its entry, while the bar leaves to the left.
            _titleText1.DOAnchorPosX(_offset, _speed)
                            .SetEase(Ease.InBack)
                            .SetId(_tag);

            _titleText2.DOFade(0f, _speed * 0.5f)
                            .SetId(_tag);



            yield return Timing.WaitForSeconds(1.5f);

            SingletonKTBehavior<FJGameController>.instance.OnFinishIntro();
        }
    }
}
