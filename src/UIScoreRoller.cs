/*
 * Displays a number on either a UI or a world-space TextMeshPro text and rolls it toward a target
 * by repeated lerping, playing throttled tick sounds as the shown value changes. Init must run
 * first to find the text components, set the formatter and lerp factor and show the starting score
 * silently. TweenTo starts a per-frame MEC coroutine under this object's tag, while SetScore kills
 * it and jumps straight to the value. Both paths go through ShowScore, which fires the sound
 * coroutine and change callback and writes the formatted text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Events;
using TMPro;
using MEC;

public class UIScoreRoller : KTBehavior
{
    [HideInInspector]
    public TextMeshProUGUI _UItext;
    [HideInInspector]
    public TextMeshPro _text;
    float _lerp;
    float _targetScore;
    bool _soundReady;
    float _prevScoreShown;
    public float _timeBetweenSounds = 0.1f;
    public bool _mute;
    [HideInInspector]
    public float _shownScore;
    public bool _int;

    public string _soundName;
    public string _tweenedSoundName;
    public float _volume;

    UnityAction<int, TextMeshProUGUI, TextMeshPro> _onTweenChangeAction;
    Func<float, string> _onGetFormattedString;

    string _tag;

    public void ResetSounds()
    {
        // Sounds are enabled only when a sound name is set, and the final-step sound falls back to
        // the regular one.
        _soundReady = !string.IsNullOrEmpty(_soundName);
        if (string.IsNullOrEmpty(_tweenedSoundName) && _soundReady) _tweenedSoundName = _soundName;
    }

    string DefaultStringFormatter(float score)
    {
        return score.ToString();
    }

    public void Show(bool state)
    {
        if (_UItext == null)
        {
            _text.enabled = state;
        }
        else
        {
            _UItext.enabled = state;
        }
    }

    public void Init(float initialScore, float lerpAmount, UnityAction<int, TextMeshProUGUI, TextMeshPro> onTweenChangeAction, Func<float, string> onGetFormattedString)
    {
        _onGetFormattedString = onGetFormattedString == null ? DefaultStringFormatter : onGetFormattedString;
        _onTweenChangeAction = onTweenChangeAction;

        ResetSounds();
        _UItext = GetComponent<TextMeshProUGUI>();
        _text = GetComponent<TextMeshPro>();
        _lerp = lerpAmount;
        // Mute is forced on for the first SetScore so setup makes no sound, then restored.
        bool m = _mute;
        _mute = true;
        SetScore(initialScore);
        _mute = m;
        _tag = Routines.GetTag(this, "uisr");
    }

    IEnumerator<float> PlaySound(float score)
    {
        _soundReady = false;
        // The tweened sound plays when the passed score equals the target, as on a roll's final
        // step.
        string soundName = _targetScore == score ? _tweenedSoundName : _soundName;
        if (!_mute)
        {
            SoundLibrary.instance.PlaySound(new SoundParams(soundName, 0, _volume, 1));
        }
        // _soundReady stays false for _timeBetweenSounds, so at most one sound starts per interval
        // even when the value changes every frame.
        yield return Timing.WaitForSeconds(_timeBetweenSounds);
        _soundReady = true;
    }

    void ShowScore(float score)
    {
        // Rounding happens before the change test, so with _int set, sounds and the callback fire
        // only when the rounded number changes.
        if (_int) score = Mathf.RoundToInt(score);

        if (_soundReady && _prevScoreShown != score)
        {
            Timing.RunCoroutine(PlaySound(score), _tag);
            if (_onTweenChangeAction != null)
            {
                _onTweenChangeAction((int)score, _UItext, _text);
            }
        }

        string stringToShow = _onGetFormattedString(score);
        // The world-space text takes precedence here when both components exist, whereas Show and
        // SetScore with a colour prefer the UI text.
        if (_text != null)
        {
            _text.text = stringToShow;
        }
        else
        {
            _UItext.text = stringToShow;
        }
        _prevScoreShown = score;
    }

    public void TweenTo(float destination)
    {
        Routines.Kill(_tag);
        ResetSounds();
        _targetScore = destination;
        Timing.RunCoroutine(Do(), _tag);
    }

    public void SetScore(float newScore, Color c)
    {
        SetScore(newScore);
        if (_UItext == null)
        {
            _text.color = c;
        }
        else
        {
            _UItext.color = c;
        }
    }

    public void SetScore(float newScore)
    {
        Routines.Kill(_tag);
        ResetSounds();
        _targetScore = newScore;
        _shownScore = _targetScore;

        ShowScore(_targetScore);
    }

    IEnumerator<float> Do()
    {
        while (true)
        {
            // Moving a fixed fraction of the remaining gap each frame slows toward the target,
            // e.g. 0 to 100 at 0.1 gives 10, 19, 27.1; the loop runs until killed by tag.
            _shownScore = Mathf.Lerp(_shownScore, _targetScore, _lerp);

            ShowScore(_shownScore);
            // In MEC, NegativeInfinity resumes the coroutine on the next frame.
            yield return float.NegativeInfinity;
        }
    }
}
