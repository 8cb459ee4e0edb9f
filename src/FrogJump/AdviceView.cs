/*
 * Shows a tutorial advice panel by sliding it up from below its rest position, and hides it by
 * sliding it back down. Init must run first because it caches the components and computes both
 * positions. StartStep sets the text and records the show time, then slides the panel in and
 * starts a repeating throb of the text; when the slide finishes, OnStartStep fades in the arrow
 * that matches the step name. StopStep keeps the panel up until it has been shown for at least
 * five seconds. It then fades the arrows, slides the panel down, and clears the model's
 * showing-advice flag 1.5 seconds later. The hide coroutine runs under _tag, so starting a new
 * step cancels a pending hide.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using MEC;
using FrogJump;

namespace FrogJump
{
    public class AdviceView : SingletonKTBehavior<AdviceView>
    {
        public Vector3 _showPos;
        public Vector3 _hidePos;

        public GameObject _scoreArrow;
        public GameObject _windArrow;

        string _currStep;

        RectTransform _rt;
        TextMeshProUGUI _text;

        float _startShowTime;

        public bool _showing;

        string _tag;
        string _throbTag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "adviceview");
            _throbTag = Routines.GetTag(this, "throb");
            _rt = GetComponent<RectTransform>();
            _showPos = _rt.localPosition;
            // The hidden position is one full panel height below the shown one.
            _hidePos = _showPos - new Vector3(0, _rt.sizeDelta.y, 0);
            _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();

            _rt.localPosition = _hidePos;
            _showing = false;
        }
        void FadeOut(Image i)
        {
            i.DOColor(i.color.Clarify(), 0.5f).SetId(_tag);
            _showing = false;
            _rt.DOLocalMoveY(_hidePos.y, 0.5f).SetId(_tag);
            // Clearing the step means a later OnStartStep finds no matching arrow.
            _currStep = string.Empty;
        }
        public void StopStep(bool immediately = false)
        {
            // The immediate path fades the arrows and clears the flag now, but the delayed routine
            // below still runs afterwards.
            if (immediately)
            {
                FadeOut(_scoreArrow.GetComponent<Image>());
                FadeOut(_windArrow.GetComponent<Image>());
                FJGameModel.instance.SetShowingAdvice(false);
            }
            Timing.KillCoroutines(_tag);
            Timing.RunCoroutine(StopStepRoutine(), _tag);
        }
        IEnumerator<float> StopStepRoutine()
        {
            // Enforces a five-second minimum display: if the panel was shown 2 s ago, the routine
            // waits 3 s; after 7 s it waits 0.
            float shownTime = Time.realtimeSinceStartup - _startShowTime;
            float hideDelay = 0;
            if (shownTime < 5f)
            {
                hideDelay = 5f - shownTime;
            }
            yield return Timing.WaitForSeconds(hideDelay);
            FadeOut(_scoreArrow.GetComponent<Image>());
            FadeOut(_windArrow.GetComponent<Image>());
            yield return Timing.WaitForSeconds(1.5f);
            FJGameModel.instance.SetShowingAdvice(false);
        }
        void OnStartStep()
        {
            GameObject arrow = null;
            // Only "goalPanel" and "windPanel" have arrows; any other step name shows none.
            if (_currStep == "goalPanel")
            {
                arrow = _scoreArrow;
            }
            else if (_currStep == "windPanel")
            {
                arrow = _windArrow;
            }
            if (arrow != null)
            {
                arrow.SetActive(true);
                Image i = arrow.GetComponent<Image>();
                // Resets the color before fading the alpha to 1, so each step's arrow fades in
                // from the reset color.
                i.color = i.color.Clarify();
                i.DOColor(i.color.SetAlpha(1), 0.5f).SetId(_tag);
            }
        }
        public void StartStep(string name, string text)
        {
            print("STARTED STEP: " + name);
            Timing.KillCoroutines(_tag);
            _currStep = name;
            _text.text = text;
            _startShowTime = Time.realtimeSinceStartup;
            _showing = true;
            _rt.DOLocalMoveY(_showPos.y, 0.5f).OnComplete(OnStartStep).SetId(_tag);
            // The throb has its own tag, so StopStep does not stop it, and restarting here
            // prevents two throbs from running at once.
            Timing.KillCoroutines(_throbTag);
            Timing.RunCoroutine(Throb(), _throbTag);
        }
        IEnumerator<float> Throb()
        {
            var t = _text.GetComponent<RectTransform>();
            while (true)
            {
                // The loop never ends, and it pulses the text scale between 1 and 0.9, one second
                // per half-cycle.
                t.DOScale(Vector3.one, 1).SetEase(Ease.OutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(1f);
                t.DOScale(Vector3.one * 0.9f, 1).SetEase(Ease.InOutCubic).SetId(_tag);
                yield return Timing.WaitForSeconds(1f);
            }
        }
    }
}
