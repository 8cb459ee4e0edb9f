/*
 * Runs the intro sequence's on-screen side: stacked dialogue bubbles on a canvas, choice and OK
 * buttons, a cartridge model that moves aside while dialogue shows, and background flashes and
 * shakes. Init must run first; Update does nothing until it sets _initted. Most Show* methods call
 * Routines.Kill on the dialogue tag and then start a routine under that tag. Each routine moves
 * the cartridge aside, adds bubbles with AddNewDialogue, waits with WaitOrTap and reveals buttons;
 * the answer routines end by reporting to IntroController.Done. Update eases every bubble toward
 * the anchor AddNewDialogue computed for it, and HideEverything clears the bubbles and returns the
 * cartridge.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LivingRoom
{
    public class IntroView : SingletonKTBehavior<IntroView>
    {
        /// <summary>
        /// Read once in Init. The dialogue routines use a quarter of its width, minus 2, as the
        /// bubbles' horizontal offset: a canvas 800 wide gives x = 198.
        /// </summary>
        private Vector2 _canvasSize;
        private Animator _animator;
        private RectTransform _dialogueParentRT;

        public Transform _cartridge;
        public Transform _superCatBox;

        private ButtonHider _languageButton;
        private ButtonHider _languageOKButton;
        private ButtonHider _prologueOKButton;
        private ButtonHider _epilogueOKButton;
        private ButtonHider _wallsOKButton;
        private ButtonHider _furnitureOKButton;
        private ButtonHider _weatherOKButton;
        private ButtonHider _exitOKButton;
        /// <summary>
        /// While true, Update copies the camera's background colour into the background material
        /// each frame. FlashRoomBG and ExitRoutine clear it so their alpha fades are not
        /// overwritten, and FlashRoomBG's fade-in sets it back when it completes.
        /// </summary>
        private bool _isFollowingAnimationBGColor = true;
        private RectTransform _buttonContent;
        private List<ButtonHider> _colorButtons;
        private List<ButtonHider> _furnitureButtons;
        private List<ButtonHider> _weatherButtons;
        /// <summary>
        /// Shared by the dialogue coroutines and the cartridge tweens, so one Routines.Kill on this
        /// tag reaches both.
        /// </summary>
        private string _dialogueTag;
        private string _bgTag;
        private Material _bgMaterial;
        private Camera _introCamera;

        /// <summary>
        /// Lengthens every shake and delays the fade-back in FlashRoomBG. Each
        /// IncrementFlashDelayTime call adds 0.2, and nothing in this class resets it. After three
        /// calls it is 0.6, so shakes last 1.1 seconds.
        /// </summary>
        private float _flashDelayTime = 0f;
        private float _flashDelayIncrement = 0.2f;

        public bool _initted;

        public GameObject _dialoguePrefab;
        /// <summary>
        /// These four lists are parallel: index i in _dialogueOnScreen, _anchorPositions,
        /// _dialogueAnimators and _dialogueOffsets refers to the same bubble. AddNewDialogue
        /// appends to three of them and rebuilds _anchorPositions to match.
        /// </summary>
        public List<RectTransform> _dialogueOnScreen;
        public List<Vector2> _anchorPositions;
        public List<IntroDialogueAnimator> _dialogueAnimators;
        public List<Vector2> _dialogueOffsets;

        /// <summary>
        /// Null until MoveCartridgeToSide first runs, and each call overwrites it with the
        /// cartridge's transform at that moment. HideEverything only moves the cartridge back when
        /// it is set.
        /// </summary>
        private TransformData _lastCartridgePosition;
        private TextMeshPro _titleText;
        PlayingSound _rushAmbiance;
        CanvasGroup _canvasGroup;

        /// <summary>
        /// Takes the cartridge's depth in the intro camera's local space and asks
        /// CameraUtils.GetPerspectiveBounds for bounds at that depth. The target is min plus half
        /// the x extent and 1.1 times the y extent. For min (-4,-2) and extents (4,2), that gives
        /// (-2, 0.2). The scale shrinks only when the cartridge's full width exceeds 0.8 of the x
        /// extent: with an extent of 4 the limit is 3.2, so a width of 4 scales by 0.8.
        /// </summary>
        public TransformData GetSidePositionForCart()
        {
            Vector3 cartLocalPos = _introCamera.transform.InverseTransformPoint(_cartridge.position);
            Bounds bounds = CameraUtils.GetPerspectiveBounds(_introCamera, cartLocalPos.z);
            Vector3 targPos = bounds.min + new Vector3(bounds.extents.x / 2f, bounds.extents.y * 1.1f, 0);

            Bounds cartBounds = TransformUtils.Get3DBounds(_cartridge, true);
            float fullWidth = cartBounds.extents.x * 2f;
            float maxWith = bounds.extents.x * 0.8f;
            Vector3 targScale = _cartridge.localScale;
            if (fullWidth > maxWith)
                targScale *= maxWith / fullWidth;
            TransformData result = new TransformData(targPos, Quaternion.identity, targScale, "sidePos");
            return result;
        }

        public void Init()
        {
            // These lookups need the child hierarchy to have the exact names used here; a missing
            // child throws at the GetComponent calls.
            _cartridge = transform.Find("ShotAngle/CartridgePrefab");
            _superCatBox = transform.Find("SuperCatBox");
            _introCamera = transform.Find("ShotAngle/IntroCamera").GetComponent<Camera>();
            _bgMaterial = transform.Find("ShotAngle/IntroCamera/IntroBG").GetComponent<MeshRenderer>().material;
            _dialogueTag = Routines.GetTag(this, "invie");
            _bgTag = Routines.GetTag(this, "bgint");

            _animator = GetComponent<Animator>();
            // The animator is frozen at speed 0 until PlayAnimator runs.
            _animator.speed = 0f;

            Canvas canvas = transform.Find("IntroCanvas").GetComponent<Canvas>();
            canvas.worldCamera = ModuleModel.instance._uiCamera;
            canvas.planeDistance = 1;
            _canvasGroup = canvas.GetComponent<CanvasGroup>();

            RectTransform canvasRT = canvas.GetComponent<RectTransform>();
            // The canvas size is sampled once, so later canvas resizes do not change the dialogue
            // offsets.
            _canvasSize = new Vector2(canvasRT.rect.width, canvasRT.rect.height);

            _dialogueOnScreen = new List<RectTransform>();
            _anchorPositions = new List<Vector2>();
            _dialogueAnimators = new List<IntroDialogueAnimator>();
            _dialogueOffsets = new List<Vector2>();

            _dialogueParentRT = canvas.transform.Find("DialogueParent").GetComponent<RectTransform>();

            _buttonContent = transform.Find("IntroCanvas/Buttons").GetComponent<RectTransform>();
            // Single buttons are built with a downward vector. The choice buttons in
            // GetMakeHidersWithNames get a rightward one instead.
            _languageButton = new ButtonHider("IntroCanvas/Buttons/LanguageButton", new Vector2(0, -60.0f), this);
            _languageOKButton = new ButtonHider("IntroCanvas/Buttons/LanguageOKButton", new Vector2(0, -30.0f), this);
            _prologueOKButton = new ButtonHider("IntroCanvas/Buttons/PrologueOKButton", new Vector2(0, -30.0f), this);
            _epilogueOKButton = new ButtonHider("IntroCanvas/Buttons/EpilogueOKButton", new Vector2(0, -30.0f), this);
            _wallsOKButton = new ButtonHider("IntroCanvas/Buttons/WallsOKButton", new Vector2(0, -30.0f), this);
            _furnitureOKButton = new ButtonHider("IntroCanvas/Buttons/FurnitureOKButton", new Vector2(0, -30.0f), this);
            _weatherOKButton = new ButtonHider("IntroCanvas/Buttons/WeatherOKButton", new Vector2(0, -30.0f), this);
            // The OK buttons throb, but the exit button does not.
            _languageOKButton._throb = true;
            _prologueOKButton._throb = true;
            _epilogueOKButton._throb = true;
            _wallsOKButton._throb = true;
            _furnitureOKButton._throb = true;
            _weatherOKButton._throb = true;
            _exitOKButton = new ButtonHider("IntroCanvas/Buttons/ExitOKButton", new Vector2(0, -30.0f), this);
            _languageButton._overshoot = false;

            // List order matters, because ShowHidersInList staggers reveals by index.
            _colorButtons = GetMakeHidersWithNames(new List<string> {
                "Green",
                "Pink",
                "Blue",
                "Gray",
                "Yellow",
                "Beige",
            });
            _furnitureButtons = GetMakeHidersWithNames(new List<string> {
                "Serious",
                "Fun",
                "Fancy",
            });
            _weatherButtons = GetMakeHidersWithNames(new List<string> {
                "Sunny",
                "Snowing",
                "Autumn",
                "Raining",
            });

            // Update's dependencies, the dialogue lists and the background material, are ready by
            // this point, so the flag can be set before the sound and title setup.
            _initted = true;

            // The returned handle is kept so FadeRush can tween its volume and ExitRoutine can
            // kill it.
            _rushAmbiance = SoundLibrary.instance.PlaySound(new SoundParams(0.5f, 0.15f, "rush", -1, false));
            _titleText = transform.Find("ShotAngle/IntroCamera/TextMeshPro").GetComponent<TextMeshPro>();
        }

        public void FadeRush()
        {
            // Tweens the ambience volume toward 0. The handle stays alive until ExitRoutine kills
            // it.
            _rushAmbiance.TweenVolume(0, 1);
        }

        private List<ButtonHider> GetMakeHidersWithNames(List<string> buttonNames)
        {
            List<ButtonHider> result = new List<ButtonHider>();
            for (int i = 0; i < buttonNames.Count; i++)
            {
                // For example, "Green" resolves to "IntroCanvas/Buttons/GreenButton".
                result.Add(new ButtonHider("IntroCanvas/Buttons/" + buttonNames[i] + "Button", new Vector2(90, 0), this));
            }
            return result;
        }

        private void ShowHidersInList(List<ButtonHider> hiders, bool show)
        {
            for (int i = 0; i < hiders.Count; i++)
            {
                // When showing, the last button gets no delay and each earlier one waits 0.1 more.
                // With four weather buttons the delays are 0.3, 0.2, 0.1 and 0. When hiding, all
                // buttons go at once.
                float delay = show ? (hiders.Count - 1 - i) * 0.1f : 0;
                hiders[i].Show(show, delay);
            }
        }

        public void PlayAnimator()
        {
            // Fast-forward runs the intro animation ten times faster.
            _animator.speed = IntroModel.instance._fastForward ? 10 : 1;
            _animator.enabled = true;
        }

        public void StopAnimator()
        {
            _animator.speed = 0f;
            _animator.enabled = false;
        }

        public void HideEverything()
        {
            // The dialogue-tag kill comes first so a running routine cannot reveal a button after
            // this hides it.
            Routines.Kill(_dialogueTag);
            _languageButton.Show(false);
            _languageOKButton.Show(false);
            _prologueOKButton.Show(false);
            _epilogueOKButton.Show(false);
            _wallsOKButton.Show(false);
            _weatherOKButton.Show(false);
            _furnitureOKButton.Show(false);
            _exitOKButton.Show(false);

            ShowHidersInList(_colorButtons, false);
            ShowHidersInList(_furnitureButtons, false);
            ShowHidersInList(_weatherButtons, false);

            for (int i = 0; i < _dialogueAnimators.Count; i++)
            {
                _dialogueAnimators[i].SelfDestruct();
            }
            // Fresh lists replace the old ones so Update stops moving the destroyed bubbles.
            _dialogueAnimators = new List<IntroDialogueAnimator>();
            _anchorPositions = new List<Vector2>();
            _dialogueOnScreen = new List<RectTransform>();
            _dialogueOffsets = new List<Vector2>();

            if (_lastCartridgePosition != null)
            {
                // These return tweens carry the dialogue tag, so a later Routines.Kill on that tag
                // can cut them short.
                _cartridge.DOMove(_lastCartridgePosition._position, 0.5f).SetEase(Ease.InOutCubic).SetId(_dialogueTag);
                _cartridge.DOScale(_lastCartridgePosition._scale, 0.25f).SetEase(Ease.InOutBack).SetId(_dialogueTag);
            }
        }

        /// <summary>
        /// Counts frame time up to `time` seconds. A left click or tap adds the full `time`, which
        /// ends the wait on the next check. For time 1 with a click at 0.3 s, the counter becomes
        /// about 1.3 and the loop exits. A time of 0 returns without waiting a frame.
        /// </summary>
        private IEnumerator<float> WaitOrTap(float time)
        {
            float counter = 0;
            while (counter < time)
            {
                yield return Timing.WaitForOneFrame;
                if (Input.GetMouseButtonDown(0))
                {
                    counter += time;
                }
                counter += Time.deltaTime;
            }
        }

        /// <summary>
        /// Returns whatever dialogueAnimator.Animate returns; callers wait on that value as seconds
        /// before their next step.
        /// </summary>
        public float AddNewDialogue(string key, Vector2 placementOffset, Vector2 animationOffset, TextAlignmentOptions alignment, bool isMe)
        {
            RectTransform newRT = Instantiate(_dialoguePrefab, _dialogueParentRT).GetComponent<RectTransform>();
            newRT.gameObject.name = key;
            _dialogueOnScreen.Add(newRT);
            IntroDialogueAnimator dialogueAnimator = newRT.GetComponent<IntroDialogueAnimator>();
            _dialogueAnimators.Add(dialogueAnimator);
            _dialogueOffsets.Add(placementOffset);

            string tween = "DialogBoop";
            // The speaker flag picks the style. isMe gives gray, scale 1 to 0.5; otherwise blue,
            // scale 1.3 to 0.35.
            float targScale = isMe ? 0.5f : 0.35f;
            float initScale = isMe ? 1f : 1.3f;
            Color color = isMe ? new Color(0.5f, 0.5f, 0.5f, 1) : new Color(0, 0.6f, 1, 1);
            dialogueAnimator.Init(key, alignment, color);

            // Forces a layout pass so the new bubble's rect height reflects what Init just set
            // before the heights are summed.
            Canvas.ForceUpdateCanvases();

            float totalHeight = 0;
            foreach (RectTransform rt in _dialogueOnScreen)
            {
                totalHeight += rt.rect.height;
            }

            _anchorPositions = new List<Vector2>();
            // Stacks the bubbles from half the total height downward. Each step down uses the
            // larger of the two adjacent heights, then adds each bubble's own offset. For heights
            // 40 and 60, the total is 100: the first anchor is at y=50 and the second at 50-60 =
            // -10.
            float y = totalHeight / 2f;
            for (int i = 0; i < _dialogueOnScreen.Count; i++)
            {
                _anchorPositions.Add(new Vector2(0, y) + _dialogueOffsets[i]);
                if (i < _dialogueOnScreen.Count - 1)
                {
                    float height = _dialogueOnScreen[i].rect.height;
                    float nextHeight = _dialogueOnScreen[i + 1].rect.height;
                    if (nextHeight > height)
                    {
                        y -= nextHeight;
                    }
                    else
                    {
                        y -= height;
                    }
                }
            }
            // Only the new bubble snaps to its anchor. The older ones glide to their rebuilt
            // anchors in Update.
            newRT.anchoredPosition = _anchorPositions[_anchorPositions.Count - 1];
            return dialogueAnimator.Animate(animationOffset, tween, targScale, initScale);
        }

        public void UpdateTitleTextForLanguage()
        {
        }

        public void Update()
        {
            if (!_initted)
                return;

            for (int i = 0; i < _dialogueOnScreen.Count; i++)
            {
                // Each frame closes 10% of the remaining gap. A 100-unit gap is 90 after one frame
                // and about 35 after ten.
                Vector2 targPos = _anchorPositions[i];
                RectTransform rt = _dialogueOnScreen[i];
                rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, targPos, 0.1f);
            }

            if (_isFollowingAnimationBGColor)
            {
                // The alpha is forced to 1 so the background material stays opaque whatever alpha
                // the camera colour has.
                _bgMaterial.SetColor("_Color", ColorUtils.SetAlpha(_introCamera.backgroundColor, 1f));
            }
        }

        /// <summary>
        /// Zeroes each bubble's vertical offset and keeps the horizontal one. The answer routines
        /// call it just before AddNewDialogue, so the rebuilt anchors drop the question's vertical
        /// nudge (20, 10 or 18).
        /// </summary>
        private void CenterDialogueVertically()
        {
            int count = _dialogueOffsets.Count;
            for(int i = 0; i < count; i++)
            {
                _dialogueOffsets[i] = new Vector2(_dialogueOffsets[i].x, 0);
            }
        }

        private void MoveCartridgeToSide()
        {
            // Saves the pre-move transform so HideEverything can tween the cartridge back.
            _lastCartridgePosition = TransformUtils.CopyData(_cartridge);
            TransformData sidePos = GetSidePositionForCart();
            _cartridge.DOMove(sidePos._position, 1f).SetEase(Ease.InOutCubic).SetId(_dialogueTag);
            _cartridge.DOScale(sidePos._scale, 0.5f).SetEase(Ease.InOutBack).SetId(_dialogueTag);
        }

        public void ShakeView()
        {
            // The camera shake amplitude is 0.005, against 2.5 for the two RectTransforms. The
            // camera moves in its Transform's position units, while the RectTransforms shake their
            // anchored positions. Duration grows with _flashDelayTime.
            _introCamera.DOShakePosition(0.5f + _flashDelayTime, 0.005f, 10, 90, true).SetEase(Ease.OutCubic).SetId(_bgTag);
            _buttonContent.DOShakeAnchorPos(0.5f + _flashDelayTime, 2.5f, 10, 90, false, true).SetEase(Ease.OutCubic).SetId(_bgTag);
            _dialogueParentRT.DOShakeAnchorPos(0.5f + _flashDelayTime, 2.5f, 10, 90, false, true).SetEase(Ease.OutCubic).SetId(_bgTag);
        }

        public IEnumerator<float> ExitRoutine()
        {
            GoToStation("couch");
            // Colour following stops so Update does not reset the material's alpha during the
            // fade.
            _isFollowingAnimationBGColor = false;
            float sec = 2.0f;
            _exitOKButton.Show(false);
            // The canvas and title fade in 0.5 s. The background starts at 0.5 s and fades over 2
            // s, so it ends at 2.5 s, the same as the wait below.
            _bgMaterial.DOFade(0, sec).SetId(_bgTag).SetDelay(sec * 0.25f);
            _canvasGroup.DOFade(0, sec * 0.25f).SetId(_bgTag);
            _introCamera.transform.Find("TextMeshPro").GetComponent<TextMeshPro>().DOFade(0, sec * 0.25f).SetId(_bgTag);
            // Parenting the cartridge to the box makes the box's shrink to zero take the cartridge
            // with it.
            _cartridge.SetParent(_superCatBox);
            _superCatBox.DOScale(Vector3.zero, sec * 0.25f).SetEase(Ease.InBack).SetId(_bgTag);
            yield return Timing.WaitForSeconds(sec * 1.25f);
            _rushAmbiance.Kill();
        }

        public void GoToStation(string stationName)
        {
            // GameObject.Find returns null for a missing name, so an unknown station throws here
            // on .transform.
            Transform station = GameObject.Find("World/RoomStations/" + stationName).transform;
            // Passes the station as the first argument and the main camera's transform as the
            // second.
            TransformUtils.PasteData(station, ModuleModel.instance._mainCamera.transform);
        }

        public void FlashRoomBG(string stationName)
        {
            // Kills earlier background tweens first so overlapping flashes do not fight over the
            // same alpha values.
            Routines.Kill(_bgTag);
            GoToStation(stationName);
            _isFollowingAnimationBGColor = false;

            // The background goes transparent in 0.05 s and the UI drops to half, then both fade
            // back after 0.05 plus the delay. With a 0.4 delay, the background is back at 2.45 s
            // and the canvas at 2.95 s.
            _bgMaterial.DOFade(0, 0.05f).SetId(_bgTag);
            _canvasGroup.DOFade(0.5f, 0.05f).SetId(_bgTag);

            ShakeView();

            _canvasGroup.DOFade(1, 2.5f).SetId(_bgTag).SetDelay(0.05f + _flashDelayTime);
            _bgMaterial.DOFade(1, 2f).SetDelay(0.05f + _flashDelayTime).SetId(_bgTag).OnComplete(() =>
            {
                _isFollowingAnimationBGColor = true;
            });
        }

        public void IncrementFlashDelayTime()
        {
            _flashDelayTime += _flashDelayIncrement;
        }

        //===========
        //Ugly stuff goes down here but the best place for it is this class for now
        public void ShowPrologueText()
        {
            // Killing the tag first stops any earlier sequence. Running the routine under the tag
            // lets HideEverything or the next Show* call stop it partway.
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowPrologueTextRoutine(), _dialogueTag);
        }

        public IEnumerator<float> ShowPrologueTextRoutine()
        {
            MoveCartridgeToSide();
            // The half-second wait lets the cartridge move start before the first bubble appears.
            yield return Timing.WaitForSeconds(0.5f);
            float p1Time = AddNewDialogue("INTRO_PROLOGUE_1", new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -10), TextAlignmentOptions.MidlineRight, false);
            
            yield return Timing.WaitForSeconds(p1Time);
            // After each bubble's animation, the routine waits 1 s or until a tap before the next
            // bubble.
            yield return Timing.WaitUntilDone(WaitOrTap(1f));
            float p2Time = AddNewDialogue("INTRO_PROLOGUE_2", new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -10), TextAlignmentOptions.MidlineRight, true);

            yield return Timing.WaitForSeconds(p2Time);
            yield return Timing.WaitUntilDone(WaitOrTap(1f));
            _prologueOKButton.Show(true);
        }

        public void ShowEpilogueText()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowEpilogueTextRoutine(), _dialogueTag);
        }

        public IEnumerator<float> ShowEpilogueTextRoutine()
        {
            MoveCartridgeToSide();
            yield return Timing.WaitForSeconds(0.5f);
            float e1Time = AddNewDialogue("INTRO_EPILOGUE_1", new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -10), TextAlignmentOptions.MidlineRight, false);
            yield return Timing.WaitForSeconds(e1Time);
            yield return Timing.WaitUntilDone(WaitOrTap(1f));
            float e2Time = AddNewDialogue("INTRO_EPILOGUE_2", new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -10), TextAlignmentOptions.MidlineRight, true);
            yield return Timing.WaitForSeconds(e2Time);
            yield return Timing.WaitUntilDone(WaitOrTap(1f));
            float e3Time = AddNewDialogue("INTRO_EPILOGUE_3", new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -10), TextAlignmentOptions.MidlineRight, false);
            // The epilogue alternates speakers across three bubbles: the other speaker, then isMe,
            // then the other again.
            yield return Timing.WaitForSeconds(e3Time);
            yield return Timing.WaitUntilDone(WaitOrTap(1f));
            _epilogueOKButton.Show(true);
        }

        public void ShowLanguageSelect()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowLanguageSelectRoutine(), _dialogueTag);
        }

        private IEnumerator<float> ShowLanguageSelectRoutine()
        {
            // The cartridge does not move here. A single WaitOrTap covers both the bubble
            // animation and the extra 0.5 s, so one tap skips both.
            float time = AddNewDialogue("INTRO_LANGUAGE_QUESTION", new Vector2(0, 10), new Vector2(0, 10), TextAlignmentOptions.TopGeoAligned, false);
            yield return Timing.WaitUntilDone(WaitOrTap(time + 0.5f));
            _languageButton.Show(true);
            // The OK button appears 0.5 s after the language button.
            _languageOKButton.Show(true, 0.5f);
        }

        public void OnChoseWallColor()
        {
            // The OK button appears only after a colour is chosen, 1 s later.
            _wallsOKButton.Show(true, 1f);
        }

        public void ShowWallColorQuestion()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowWallColorQuestionRoutine(), _dialogueTag);
        }

        public IEnumerator<float> ShowWallColorQuestionRoutine()
        {
            MoveCartridgeToSide();
            yield return Timing.WaitForSeconds(0.5f);
            float wTime = AddNewDialogue("INTRO_WALLS_QUESTION", new Vector2(_canvasSize.x * 0.25f - 2, 20), new Vector2(0, 15), TextAlignmentOptions.MidlineRight, false);
            yield return Timing.WaitUntilDone(WaitOrTap(wTime + 1f), _dialogueTag);
            // The six colour buttons are revealed staggered, with Beige first and Green last.
            ShowHidersInList(_colorButtons, true);
        }

        public void ShowWallColorAnswer()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowWallColorAnswerRoutine(), _dialogueTag);
        }

        private IEnumerator<float> ShowWallColorAnswerRoutine()
        {
            ShowHidersInList(_colorButtons, false);
            _wallsOKButton.Show(false);
            // The half-second wait lets the choice buttons start hiding before the answer bubble
            // is added.
            yield return Timing.WaitForSeconds(0.5f);
            CenterDialogueVertically();
            float wTime = AddNewDialogue(IntroModel.instance.GetWallColorAnswerKey(), new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -20), TextAlignmentOptions.MidlineRight, true);
            // This wait cannot be skipped by tapping. If the tag is killed first, Done is never
            // reported.
            yield return Timing.WaitForSeconds(wTime + 2f);
            IntroController.Done("showWallAnswer");
        }

        public void OnChoseFurniture()
        {
            _furnitureOKButton.Show(true, 1f);
        }

        public void ShowFurnitureQuestion()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowFurnitureQuestionRoutine(), _dialogueTag);
        }

        public IEnumerator<float> ShowFurnitureQuestionRoutine()
        {
            MoveCartridgeToSide();
            yield return Timing.WaitForSeconds(0.5f);
            // The vertical offset is 10, smaller than the walls question's 20.
            float fTime = AddNewDialogue("INTRO_FURNITURE_QUESTION", new Vector2(_canvasSize.x * 0.25f - 2, 10), new Vector2(0, 20), TextAlignmentOptions.MidlineRight, false);
            yield return Timing.WaitUntilDone(WaitOrTap(fTime + 1f), _dialogueTag);
            ShowHidersInList(_furnitureButtons, true);
        }

        public void ShowFurnitureAnswer()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowFurnitureAnswerRoutine(), _dialogueTag);
        }

        private IEnumerator<float> ShowFurnitureAnswerRoutine()
        {
            ShowHidersInList(_furnitureButtons, false);
            _furnitureOKButton.Show(false);
            yield return Timing.WaitForSeconds(0.5f);
            CenterDialogueVertically();
            float fTime = AddNewDialogue(IntroModel.instance.GetFurnitureAnswerKey(), new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -20), TextAlignmentOptions.MidlineRight, true);
            // This runs the same answer sequence as the wall colour answer, reporting
            // "showFurnitureAnswer".
            yield return Timing.WaitForSeconds(fTime + 2f);
            IntroController.Done("showFurnitureAnswer");
        }

        public void ShowExitButton()
        {
            // Unlike the Show* sequences, this does not kill the dialogue tag.
            _exitOKButton.Show(true);
        }

        public void OnChoseWeather()
        {
            _weatherOKButton.Show(true, 1f);
        }

        public void ShowWeatherQuestion()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowWeatherQuestionRoutine(), _dialogueTag);
        }

        public IEnumerator<float> ShowWeatherQuestionRoutine()
        {
            MoveCartridgeToSide();
            yield return Timing.WaitForSeconds(0.5f);
            float w1Time = AddNewDialogue("INTRO_WEATHER_QUESTION_1", new Vector2(_canvasSize.x * 0.25f - 2, 18), new Vector2(0, 20), TextAlignmentOptions.MidlineRight, false);
            // The first question bubble cannot be skipped by tapping. Only the wait after the
            // second can.
            yield return Timing.WaitForSeconds(w1Time + 0.5f);
            float w2Time = AddNewDialogue("INTRO_WEATHER_QUESTION_2", new Vector2(_canvasSize.x * 0.25f - 2, 18), new Vector2(0, 0), TextAlignmentOptions.MidlineRight, false);
            yield return Timing.WaitUntilDone(WaitOrTap(w2Time + 1f), _dialogueTag);
            ShowHidersInList(_weatherButtons, true);
        }

        public void ShowWeatherAnswer()
        {
            Routines.Kill(_dialogueTag);
            Timing.RunCoroutine(ShowWeatherAnswerRoutine(), _dialogueTag);
        }

        private IEnumerator<float> ShowWeatherAnswerRoutine()
        {
            ShowHidersInList(_weatherButtons, false);
            _weatherOKButton.Show(false);
            yield return Timing.WaitForSeconds(0.5f);
            CenterDialogueVertically();
            // The answer key comes from IntroModel's weather choice, and the sequence reports
            // "showWeatherAnswer" when done.
            float wTime = AddNewDialogue(IntroModel.instance.GetWeatherAnswerAsKey(), new Vector2(_canvasSize.x * 0.25f - 2, 0), new Vector2(0, -20), TextAlignmentOptions.MidlineRight, true);
            yield return Timing.WaitForSeconds(wTime + 2f);
            IntroController.Done("showWeatherAnswer");
        }
    }
}
