/*
 * Shows named popups by scaling them in with DOTween and hands control to a caller-supplied
 * callback when they are dismissed. Init must run first: it stores the callback, hides every
 * popup, records its scale and refreshes its localized text. StartPopup activates unseen popups
 * with a given name and adds them to a current list; a tap in UpdatePopups, or a direct
 * FinishedPopup call, reports the newest one to the callback and, if it returns true, scales all
 * current popups out. A popup moves from UNSEEN to SHOWING and returns only through ResetPopup or
 * Reset.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UIPopupSeries : MonoBehaviour
{
    public UIPopup[] _allPopups;
    public float _popInTime = 1f;
    public float _delayBeforeShowing = 0.5f;

    [HideInInspector]
    public bool _canInteract;

    /// <summary>
    /// Receives the popup's name and its index in _allPopups; returning true lets the current
    /// popups close.
    /// </summary>
    public Func<string, int, bool> _callback;

    List<UIPopup> _currentPopups;
    public List<Tween> _tweens;
    [HideInInspector]
    public bool _autoFinish;

    bool _isShowingPopups;

    // Use this for initialization
    public void Init(Func<string, int, bool> callback)
    {
        _currentPopups = new List<UIPopup>();
        _callback = callback;
        _tweens = new List<Tween>();
        foreach (UIPopup pop in _allPopups)
        {
            if (string.IsNullOrEmpty(pop._name))
            {
                pop._name = pop._transform.gameObject.name;
            }

            pop._transform.gameObject.SetActive(false);
            pop._originalScle = pop._transform.localScale;
            // Each popup needs a child named Text carrying a KTLocalize component, or this line
            // throws.
            pop._transform.Find("Text").GetComponent<KTLocalize>().UpdateText(false);
        }
    }

    public void UpdatePopups()
    {
        if (Routines.TapScreen())
        {
            // Taps are ignored until the latest pop-in tween completes, when nothing is current,
            // or when the popup was started with autoFinish off.
            if (!_canInteract || _currentPopups.Count == 0 || !_autoFinish) return;
            FinishedPopup();
        }
    }

    public bool IsShowingPopups()
    {
        return _isShowingPopups;
    }

    public void FinishedTweeningIn()
    {
        _canInteract = true;
    }

    public bool StartPopup(string popupName, bool autoFinish = true)
    {   
        _autoFinish = autoFinish;

        int calledPopups = 0;
        for (int i = 0; i < _allPopups.Length; i++) 
        {
            UIPopup popup = _allPopups[i];
            if (popup._name == popupName)
            {
                if (popup._state == PopupState.UNSEEN)
                {
                    popup._ndx = i;
                    popup._transform.gameObject.SetActive(true);
                    popup._transform.localScale = Vector3.zero;
                    _canInteract = false;
                    popup._transform.DOScale(popup._originalScle, _popInTime).SetEase(Ease.OutBack).SetDelay(_delayBeforeShowing).OnComplete(FinishedTweeningIn);
                    _currentPopups.Add(popup);
                    popup._state = PopupState.SHOWING;
                    calledPopups++;
                }
            }
        }

        // Exactly one activation counts as success; an already SHOWING popup or a duplicated name
        // returns false, yet any unseen matches were still activated.
        if (calledPopups != 1) 
        {
            DBug.print("POPUP SERIES: Found " + calledPopups + " popups with the name: " + popupName);
            return false;
        }

        _isShowingPopups = true;

        return true;
    }

    public void ResetPopup(string popupName)
    {
        for (int i = 0; i < _allPopups.Length; i++)
        {
            if (_allPopups[i]._name == popupName)
            {
                _allPopups[i]._state = PopupState.UNSEEN;
            }
        }
    }

    public void FinishedPopup()
    {
        // Cleared before the guards, so IsShowingPopups reads false even when nothing closes.
        _isShowingPopups = false;

        if (_currentPopups.Count == 0 || !_canInteract) return;
        // Only the most recently started popup is reported, though every current popup scales out.
        UIPopup popup = _currentPopups[_currentPopups.Count - 1];
        string popupName = popup._name;
        int ndx = popup._ndx;

        bool willNavigate = _callback(popupName, ndx);
        if (!willNavigate) return;

        foreach (UIPopup pop in _currentPopups)
        {
            pop._transform.DOScale(Vector3.zero, _popInTime).SetEase(Ease.InBack);
        }
        _currentPopups = new List<UIPopup>();
    }

    public void Reset()
    {

        foreach (UIPopup pop in _allPopups)
        {
            pop._state = PopupState.UNSEEN;
        }

    }
}

[System.Serializable]
public class UIPopup
{
    public string _name;
    [HideInInspector]
    public Vector3 _originalScle;
    [HideInInspector]
    public int _ndx;
    public RectTransform _transform;
    public PopupState _state;
}
