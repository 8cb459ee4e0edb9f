/*
 * Darkens the screen except for a pulsing hole over a world-space target, animates a hand that
 * taps on it or drags across it, and can show a localized caption beside it. Init reads the
 * parameter dictionary and maps world bounds and positions through the camera to screen pixels and
 * then to canvas anchored positions. It then starts the entry tweens and, for TAP or DRAG, a
 * coroutine that waits for input. Every tween and coroutine is grouped under one of two generated
 * tags, so OnCompletedInput and OnDestroy can stop them as a set. Completion, by a tap close
 * enough to the hole or by the skip button, goes through OnCompletedInput, which invokes the
 * callback and then plays exit tweens ending in OnExited.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using static Routines;
using MEC;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class Modal_TutorialSpotlight : AppModal
{
    /// <summary>
    /// Picks the hand child and the wait coroutine Init starts; WAIT starts no coroutine, so only
    /// OnCompletedInput (for example from the skip button) ends the modal.
    /// </summary>
    public enum AnimType
    {
        DRAG,
        TAP,
        WAIT
    }

    /// <summary>
    /// Init looks for a child named by the lowercase value plus "Text" (LEFT gives "leftText") and
    /// enables only the caption that matches the requested side.
    /// </summary>
    public enum TutorialTextSide
    {
        NONE,
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    }

    //Prefabs
    public GameObject _textBGPrefab;


    //Vars
    Vector3 _startWorldPos;
    Vector3 _endWorldPos;
    [HideInInspector]
    public Vector3 _lastInput;
    AnimType _type;
    TutorialTextSide _textSide;

    //other vars
    ModalCallback _cb;
    Camera _camera;
    Bounds _holeBounds;
    Image _holeImage;

    RectTransform _startRT;
    RectTransform _endRT;
    RectTransform _hole;
    RectTransform _hand;

    CanvasImageAnimation _handAnimator;

    CanvasGroup _group;

    Vector2 _startAnchorPos;
    Vector2 _endAnchorPos;

    Vector2 _startScreenPos;
    Vector2 _endScreenPos;
    Vector2 _holeSize;
    Vector2 _holeAnchorPos;
    Vector2 _holeScreenPos;
    /// <summary>
    /// Tap radius in screen pixels, compared with the distance from the click to the hole centre;
    /// Init replaces this default.
    /// </summary>
    float _closenessToSpotNeeded = 60;

    TextMeshProUGUI _animatedText;
    /// <summary>
    /// Seconds per revealed character, so a 40-character caption takes 1.2 s once its background
    /// has grown.
    /// </summary>
    float _delayPerCharacter = 0.03f;

    ButtonHider _TRCancelButton;

    Color _caucasianSkin;
    Color _darkSkin;
    /// <summary>
    /// Unique per-instance ids passed to SetId and RunCoroutine, so each group can be killed at
    /// once.
    /// </summary>
    string _animationTag;
    string _routineTag;
    float _entryDelay;

    /// <summary>
    /// Flips the hand 180 degrees, parks it above centre instead of below, and switches the offset
    /// used by ModHandPos.
    /// </summary>
    bool _pointingToBottomOfScreen = false;
    bool _leaveHandInMiddleOfHole = false;

    string _textKey;
    AppTutorialStep _stepKey;

    /// <summary>
    /// Kills both tagged groups before base teardown, so no tween or coroutine of this modal keeps
    /// running on its components.
    /// </summary>
    public override void OnDestroy()
    {
        DOTween.Kill(_routineTag);
        DOTween.Kill(_animationTag);
        Timing.KillCoroutines(_routineTag);
        Timing.KillCoroutines(_animationTag);

        base.OnDestroy();
    }

    public override void Init(ModalType modalType, ModalCallback cb, Dictionary<string, object> parms,
        AppOverlay overlay)
    {
        _TRCancelButton = new ButtonHider(transform.Find("TRCancelButton").GetComponent<RectTransform>(),
           new Vector2(0, 20f), this);

        _caucasianSkin = ColorUtils.HexToRGB("#FFD78F");
        _darkSkin = ColorUtils.HexToRGB("#744B00");

        _cb = cb;

        // Without "type", falls back to a tap over an empty bounds seen by the main camera for
        // GO_GAMES_1; with it, "bounds", "camera" and "stepKey" must also be present or the
        // indexer throws.
        if (parms.ContainsKey("type"))
        {
            _type = (AnimType)parms["type"];
            _holeBounds = (Bounds)parms["bounds"];
            _camera = (Camera)parms["camera"];
            _stepKey = (AppTutorialStep)parms["stepKey"];
        }
        else
        {
            Debug.LogWarning("Debug tutorial spotlight.");
            _type = AnimType.TAP;
            _holeBounds = new Bounds();
            _camera = Camera.main;
            _stepKey = AppTutorialStep.GO_GAMES_1;
        }

        if (parms.ContainsKey("pointingToBottomOfScreen"))
        {
            _pointingToBottomOfScreen = (bool)parms["pointingToBottomOfScreen"];
        }

        if (parms.ContainsKey("leaveHandInMiddleOfHole"))
        {
            _leaveHandInMiddleOfHole = (bool)parms["leaveHandInMiddleOfHole"];
        }

        if (parms.ContainsKey("entryDelay"))
        {
            _entryDelay = (float)parms["entryDelay"];
        }



        base.Init(modalType, cb, parms, overlay);

        _animationTag = StringUtils.MakeTag("tut_an");
        _routineTag = StringUtils.MakeTag("tut_rou");

        _startRT = transform.Find("Start").GetComponent<RectTransform>();
        _endRT = transform.Find("End").GetComponent<RectTransform>();
        _hole = transform.Find("Hole").GetComponent<RectTransform>();
        // DRAG uses a separate hand child; only the one found here is moved and animated.
        string handName = _type == AnimType.DRAG ? "DragHand" : "Hand";
        _hand = transform.Find(handName).GetComponent<RectTransform>();
        _handAnimator = _hand.GetComponent<CanvasImageAnimation>();
        _handAnimator.Init("tutHand");

        _group = GetComponent<CanvasGroup>();
        _holeImage = _hole.GetComponent<Image>();

        _textSide = TutorialTextSide.NONE;
        if (parms.ContainsKey("textSide"))
        {
            _textSide = (TutorialTextSide)parms["textSide"];

            if (!parms.ContainsKey("textKey"))
            {
                Debug.LogError("No key to go with text on tutorial spotlight.");
            }

            TutorialTextSide[] allSides = EnumUtils.GetValues<TutorialTextSide>().ToArray();
            for (int i = 0; i < allSides.Length; i++)
            {
                TutorialTextSide side = allSides[i];
                // Sides with no matching child are skipped.
                Transform textTransform = transform.Find(side.ToString().ToLower() + "Text");
                if(textTransform == null)
                {
                    continue;
                }

                TextMeshProUGUI text = textTransform.GetComponent<TextMeshProUGUI>();
                text.enabled = side == _textSide;

                if (side == _textSide)
                {
                    KTLocalize local = textTransform.GetComponent<KTLocalize>();
                    // Needs "textKey" in parms whenever "textSide" is given.
                    _textKey = (string)(parms["textKey"]);
                    local.ChangeKeyAndUpdate(_textKey);
                    _animatedText = text;
                    RectTransform localTr = local.GetComponent<RectTransform>();
                    // The background is created under the caption's parent one sibling index
                    // earlier, so it draws behind the caption, and takes its anchors, pivot and
                    // position to line up with it.
                    RectTransform textBG = Instantiate(_textBGPrefab, localTr.parent).GetComponent<RectTransform>();
                    textBG.SetSiblingIndex(localTr.GetSiblingIndex() - 1);
                    textBG.anchorMin = localTr.anchorMin;
                    textBG.anchorMax = localTr.anchorMax;
                    textBG.pivot = localTr.pivot;
                    textBG.anchoredPosition = localTr.anchoredPosition;
                    MakeTMP_UGUI_BG textBGScript = textBG.GetComponent<MakeTMP_UGUI_BG>();
                    textBGScript.Init(localTr, new Vector2(0, -1), new Vector2(5, 6));

                    RevealText(text, textBG);
                }
            }

        }

        // The skip button appears after 1.5 s only when the tracker allows skipping this step;
        // from then on its alpha swings between 1 and 0.75 every 4 s.
        if (SingletonMonoBehavior<TutorialTracker>.instance.CanSkip(_stepKey))
        {
            _TRCancelButton._time = 1f;
            float delay = 1.5f;
            _TRCancelButton.Show(true, delay);
            _TRCancelButton._buttonRT.GetComponent<Button>().interactable = true;
            CanvasGroup skipGroup = _TRCancelButton._buttonRT.GetComponent<CanvasGroup>();
            skipGroup.alpha = 1f;
            Timing.CallDelayed(delay, () => {
                skipGroup.DOFade(0.75f, 4f).SetId(_tag).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }, gameObject);
        }

        // Only DRAG reads "startPos" and "endPos"; other types keep both at their default.
        if (_type == AnimType.DRAG)
        {
            _startWorldPos = (Vector3)parms["startPos"];
            _endWorldPos = (Vector3)parms["endPos"];
        }

        RectTransform canvasRT = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        Vector2 rectSize = new Vector2(canvasRT.rect.width, canvasRT.rect.height);

        // Canvas units per screen pixel, measured on width only; a 1080-wide canvas on a
        // 2160-pixel screen gives 0.5.
        float screenToCanvasRatio = rectSize.x / Screen.width;

        // Missing bounds give a zero-size box at the origin and so a zero hole size.
        Bounds bounds = new Bounds();
        if (parms.ContainsKey("bounds"))
        {
            bounds = (Bounds)parms["bounds"];
        }
        Vector3 minScreen = _camera.WorldToScreenPoint(bounds.min);
        Vector3 maxScreen = _camera.WorldToScreenPoint(bounds.max);

        // Abs keeps the size positive whichever projected corner ends up lower or further left.
        _holeSize = new Vector2(Mathf.Abs(maxScreen.x - minScreen.x), Mathf.Abs(maxScreen.y - minScreen.y));
        _holeSize *= screenToCanvasRatio;
        _holeScreenPos = _camera.WorldToScreenPoint(bounds.center);
        // Screen point scaled to canvas units, then shifted by half the canvas to be relative to
        // its centre; screen (1080,600) at ratio 0.5 on a 1080x1920 canvas gives (0,-660).
        _holeAnchorPos = _holeScreenPos * screenToCanvasRatio - rectSize * 0.5f;

        _startScreenPos = RectTransformUtility.WorldToScreenPoint(_camera, _startWorldPos);
        _endScreenPos = RectTransformUtility.WorldToScreenPoint(_camera, _endWorldPos);

        _startAnchorPos = _startScreenPos * screenToCanvasRatio - rectSize * 0.5f;
        _endAnchorPos = _endScreenPos * screenToCanvasRatio - rectSize * 0.5f;

        _startRT.anchoredPosition = _startAnchorPos;
        _endRT.anchoredPosition = _endAnchorPos;
        _hole.anchoredPosition = _holeAnchorPos;

        // The markers are placed but kept hidden.
        _startRT.gameObject.SetActive(false);
        _endRT.gameObject.SetActive(false);

        _group.alpha = 0;
        _group.DOFade(1, 1.5f).SetDelay(_entryDelay).SetId(_animationTag);
        // The hole's alpha pulses between 0.75 and 0.9 indefinitely after the entry delay.
        _holeImage.color = new Color(0, 0, 0, 0.75f);
        _holeImage.DOFade(0.9f, 3).SetDelay(_entryDelay).SetId(_animationTag).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);
        // Grows the hole to 500 canvas units wider and taller than the target with an overshoot,
        // then makes it breathe by 1% in a loop.
        _hole.DOSizeDelta(Vector2.one * 500 + _holeSize, 1f).SetDelay(_entryDelay).SetId(_animationTag).SetEase(Ease.OutBack)
            .OnComplete(() => {
                _hole.DOSizeDelta(_hole.sizeDelta * 1.01f, 2).SetId(_animationTag).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
            });


        // Converts the larger hole side back to screen pixels to match the click distance; a
        // 200x120 hole at ratio 0.5 gives a 400-pixel radius.
        _closenessToSpotNeeded = Mathf.Max(_holeSize.x, _holeSize.y) / screenToCanvasRatio;

        // Parks the hand off-centre so it can later slide into place over the target.
        _hand.anchoredPosition = new Vector2(0, -300f);

        if (_pointingToBottomOfScreen)
        {
            _hand.transform.localEulerAngles = new Vector3(0, 0, 180);
            _hand.anchoredPosition = new Vector2(0, 300f);
        }

        Image handImage = _hand.GetComponent<Image>();
        // Picks a random starting colour, then yoyos toward the other every 4 s.
        bool darkSkinHand = UnityEngine.Random.value > 0.5f;
        handImage.color = darkSkinHand ? _darkSkin : _caucasianSkin;
        handImage.DOColor(darkSkinHand ? _caucasianSkin : _darkSkin, 4).SetDelay(_entryDelay).SetId(_animationTag).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);


        if (_type == AnimType.TAP)
        {
            Timing.RunCoroutine(WaitForAppropriateInput_Tap(), _routineTag);
        }
        else if (_type == AnimType.DRAG)
        {
            Timing.RunCoroutine(WaitForAppropriateInput_Drag(), _routineTag);
        }
    }

    /// <summary>
    /// Plays a sound and takes the same completion path with SKIPPING, which also records the skip
    /// in the tracker.
    /// </summary>
    public void OnPushedSkipButton()
    {
        SingletonKTBehavior<SoundLibrary>.instance.PlaySound("miss", 0.1f);
        print("Skipping tutorial: " + _textKey);
        OnCompletedInput(Response.SKIPPING);
    }

    /// <summary>
    /// Grows the background from zero to its size over 1 s while fading its colour in from a
    /// clarified version of itself. After that 1 s, it reveals characters linearly at
    /// _delayPerCharacter each.
    /// </summary>
    void RevealText(TextMeshProUGUI text, RectTransform textBG)
    {
        float animDur = 1f;
        text.maxVisibleCharacters = 0;
        int _prevVisible = -1;
        float animationDuration = text.text.Length * _delayPerCharacter;
        Image textBGImage = textBG.GetComponent<Image>();
        Color endColor = textBGImage.color;
        textBGImage.color = ColorUtils.Clarify(endColor);
        textBGImage.DOColor(endColor, animDur*0.5f).SetId(_animationTag);
        Vector2 startSize = textBG.sizeDelta;
        textBG.sizeDelta = Vector2.zero;
        textBG.DOSizeDelta(startSize, animDur).SetEase(Ease.OutCubic).SetId(_animationTag);

        text.DOMaxVisibleCharacters(text.text.Length, animationDuration).SetEase(Ease.Linear)
        .SetDelay(animDur * 1f)
        .SetId(_animationTag)
        .OnUpdate(() =>
        {
            int val = text.maxVisibleCharacters;
            // Past the last index the text is fully shown and indexing would fail; spaces stay
            // silent; an unchanged count means this character already played its sound on an
            // earlier update.
            if (val > text.text.Length - 1 || text.text[val] == ' ' || _prevVisible == val)
            {
                return;
            }
            _prevVisible = val;
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("DialogBoop", 0.02f, 0.2f));
        });
    }

    /// <summary>
    /// Plays the tap animation after 0.5 s and then every 4 s until its tag is killed.
    /// </summary>
    IEnumerator<float> HandTapRoutine()
    {
        yield return Timing.WaitForSeconds(0.5f);

        while (true)
        {

            _handAnimator.Play();

            yield return Timing.WaitForSeconds(4f);
        }
    }

    Vector2 ModHandPos(Vector2 pos)
    {
        // Moves the hand by a fixed offset from the target point, with a different offset when it
        // is flipped.
        Vector2 offset = _pointingToBottomOfScreen ? new Vector2(-12, 35f) : new Vector2(12, -20f);
        return pos + offset;
    }

    IEnumerator<float> AnimateHandDrag()
    {
        float sec = 0.5f;
        // Speeds the frame animation up by 1/sec, doubling it for 0.5.
        _handAnimator._fps *= 1f / sec;

        yield return Timing.WaitForSeconds(0.5f);

        // Each 1.75 s cycle presses (forward play), waits 0.25 s, slides to the end over 1 s,
        // releases (reverse play) over 0.5 s, then snaps back to the start.
        while (true)
        {
            _handAnimator._reverse = false;
            _handAnimator.Play();

            yield return Timing.WaitForSeconds(sec * 0.5f);

            _hand.DOAnchorPos(ModHandPos(_endAnchorPos), sec * 2).SetEase(Ease.InOutCubic).SetId(_animationTag);

            yield return Timing.WaitForSeconds(sec * 2);

            _handAnimator._reverse = true;
            _handAnimator.Play();


            yield return Timing.WaitForSeconds(sec);

            _hand.anchoredPosition = ModHandPos(_startAnchorPos);
        }
    }

    /// <summary>
    /// After the entry delay it waits 1 s, glides the hand to the start over 1 s, and only then
    /// starts the drag loop. Meanwhile it records the mouse position every frame.
    /// </summary>
    IEnumerator<float> WaitForAppropriateInput_Drag()
    {
        //DELAY for entry
        yield return Timing.WaitForSeconds(_entryDelay);

        bool waiting = true;

        Vector2 handPosition = ModHandPos(_startAnchorPos);

        _hand.DOAnchorPos(handPosition, 1f).SetDelay(1f).SetEase(Ease.InOutCubic).SetId(_animationTag).OnComplete(() => {
            Timing.RunCoroutine(AnimateHandDrag(), _animationTag);
        });

        while (waiting)
        {
            yield return Timing.WaitForOneFrame;

            _lastInput = Input.mousePosition;
        }

        OnCompletedInput(Response.EXITING);
    }

    IEnumerator<float> WaitForAppropriateInput_Tap()
    {
        //DELAY for entry
        yield return Timing.WaitForSeconds(_entryDelay);

        bool waiting = true;

        // Aims at the hole centre or, unless told to stay centred, a quarter of the hole right and
        // down; a 200x120 hole gives an offset of (50,-30).
        Vector2 handPosition = _holeAnchorPos;
        if (_leaveHandInMiddleOfHole)
        {

        }
        else
        {
            handPosition += new Vector2(_holeSize.x / 4, -_holeSize.y / 4);
        }

        handPosition = ModHandPos(handPosition);

        _hand.DOAnchorPos(handPosition, 1f).SetDelay(1f).SetEase(Ease.InOutCubic).SetId(_animationTag).OnComplete(()=> {
            Timing.RunCoroutine(HandTapRoutine(), _animationTag);
        });
        // Read each frame to tell whether the skip button is the selected object.
        EventSystem es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        while (waiting)
        {
            bool clicked = Input.GetMouseButtonDown(0);
            // A click while the skip button is selected does not count as a tap on the target.
            bool inBox = es.currentSelectedGameObject == _TRCancelButton._buttonRT.gameObject;
            if (clicked && !inBox)
            {
                _lastInput = Input.mousePosition;
                // Both points are in screen pixels, matching the radius set in Init.
                float dist = Vector2.Distance(new Vector2(_lastInput.x, _lastInput.y), _holeScreenPos);
                if (dist < _closenessToSpotNeeded)
                {
                    waiting = false;
                }
            }

            yield return Timing.WaitForOneFrame;
        }

        OnCompletedInput(Response.EXITING);
    }

    /// <summary>
    /// For SKIPPING it records the skip before the callback runs. It then invokes the callback,
    /// hides the skip button, stops both tagged groups, shows the whole caption and pauses the
    /// hand. Finally it plays 0.5 s exit tweens, with the fade calling OnExited when done.
    /// </summary>
    public void OnCompletedInput(Response response)
    {
        if(response == Response.SKIPPING)
        {
            SingletonMonoBehavior<TutorialTracker>.instance.SkipStep(_stepKey);
        }

        _cb.Invoke(response, this);
        _TRCancelButton._time = 0.5f;
        _TRCancelButton.Show(false, 0f);
        Routines.Kill(_routineTag);
        Routines.Kill(_animationTag);
        if (_animatedText != null)
        {
            _animatedText.maxVisibleCharacters = _animatedText.text.Length;
        }
        _handAnimator.Pause();
        // These tweens reuse the animation tag after the kill above, so OnDestroy can still stop
        // them.
        _hand.DOAnchorPos(new Vector2(0, -300f), 0.5f).SetEase(Ease.InCubic).SetId(_animationTag);
        _hole.DOSizeDelta(Vector2.one * 750f, 0.5f).SetEase(Ease.InCubic).SetId(_animationTag);
        _group.DOFade(0, 0.5f).SetId(_animationTag).OnComplete(OnExited);
    }
}
