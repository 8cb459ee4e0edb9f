/*
 * Drives the visible side of the cat battle: Init finds the buttons and faders by name, sets up
 * the phase knob range and starts the manager singletons. Other code then calls the public methods
 * to switch between attack and hide phases, react to swipe results and run level start and end
 * sequences as MEC coroutines. Fight state lives in CBGameModel; this class reads the current
 * level, swipe reason, phase and health percents and turns them into UI, sound and animation.
 * Coroutines run under _tag or _levelStartTag, and tweens carry _tag through SetId. Init must run
 * first, because the buttons, faders and knob range are only set there.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace TroubleCat
{
    public class CBGameView : SingletonKTBehavior<CBGameView>
    {
        /// <summary>
        /// The private buttons and faders are found by GameObject name in Init, not assigned in the
        /// inspector.
        /// </summary>
        private CatButton _attackButton;
        private CatButton _hideButton;
        public Image _phaseKnob;
        public RectTransform _phaseBar;
        /// <summary>
        /// Screen-space x range the phase knob moves across, set in Init to the centered 68% of the
        /// screen width.
        /// </summary>
        MinMax _phaseKnobRange;
        /// <summary>
        /// Original x scale of the knob; DoPhaseKnob uses its negative to mirror the knob for any
        /// phase other than attack.
        /// </summary>
        float _origPhaseKnobX;

        public ParallaxStack _kitchenStack;

        public TargetObjectMover _targetMover;

        /// <summary>
        /// FinishLevel evaluates this curve to shape the score count, and uses _timePerPoint and
        /// _maxScoreCountTime to set how long the count takes.
        /// </summary>
        public AnimationCurve _scoreCurve;
        public float _maxScoreCountTime = 4;
        public float _timePerPoint = 0.1f;
        public UIFader _gameUI;
        UIFader _attackUI;
        UIFader _hideUI;

        public UIPopupSeries _tutorialSeries;

        /// <summary>
        /// Localized labels fetched once in Init and reused by every GetScoreString call.
        /// </summary>
        string _translatedPoints;
        string _translatedTotal;

        /// <summary>
        /// Number of miss phrases; ShowMiss picks a key suffix from 1 up to and including this
        /// value.
        /// </summary>
        public int _translationPhraseCount = 15;
        /// <summary>
        /// Holds the miss text; it stays at zero scale until ShowMiss grows it.
        /// </summary>
        public RectTransform _missParent;

        public MusicBehavior_Stems _music;

        /// <summary>
        /// Tag for gameplay coroutines and tweens; _levelStartTag covers only the coroutines
        /// started by OnLevelStartRoutine.
        /// </summary>
        public string _tag;
        public string _levelStartTag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "cbgov");
            _levelStartTag = Routines.GetTag(this, "cbgovls");

            // The miss text starts hidden at zero scale, and ShowMiss scales it up from there.
            _missParent.localScale = Vector3.zero;

            _attackButton = GameObject.Find("AttackButton").GetComponent<CatButton>();
            _hideButton = GameObject.Find("HideButton").GetComponent<CatButton>();
            // This overwrites any inspector value of the public _gameUI with the object named
            // GameUI.
            _gameUI = GameObject.Find("GameUI").GetComponent<UIFader>();
            _attackUI = GameObject.Find("AttackUI").GetComponent<UIFader>();
            _hideUI = GameObject.Find("HideUI").GetComponent<UIFader>();

            _music = SoundLibrary.instance.gameObject.GetComponent<MusicBehavior_Stems>();

            // Example: on a 1000-pixel-wide screen, width is 680 and leftover is 320, so the knob
            // range runs from 160 to 840.
            float fractionToUse = 0.68f;
            float width = Screen.width * fractionToUse;
            float leftover = Screen.width - width;

            _phaseKnobRange = new MinMax(leftover / 2, leftover / 2 + width);
            _origPhaseKnobX = _phaseKnob.transform.localScale.x;

            _translatedPoints = Translation.instance.Get("TC_ENDGAME_POINTS");
            _translatedTotal = Translation.instance.Get("TC_LEVEL_TOTAL_POINTS");

            // When the tutorial series completes, it reports to
            // CBGameController.TutorialPopupComplete.
            _tutorialSeries.Init(CBGameController.instance.TutorialPopupComplete);

            _attackButton.Init();
            _hideButton.Init();
            _targetMover.Init();

            _hideUI.Init();
            _attackUI.Init();

            LifePointManager.instance.Init();
            CatSwipeView.instance.Init();
            WomanManager.instance.Init();

            _gameUI.Init();
            LevelAnimator.instance.Init();

            _kitchenStack.Init();

            // On iPad landscape the layer vectors are modified by (3, 1), after the stack has been
            // initialised.
            var info = DeviceDetector.GetInfo(false);
            if (info._type == DeviceType.APPLE_IPAD_LANDSCAPE) _kitchenStack.ModifyLayerVectors(new Vector2(3.0f, 1.0f));

            CatManager.instance.Init();
            CatHitEffects.instance.Init();

            // Ensure we turn every level background on at the start.
            foreach (var l in CBGameModel.instance.GetAllLevels())
            {
                if (l._backgroundTransform == null)
                {
                    Debug.LogError("FOUND ERROR WITH ITEM FOR LEVEL: " + l.ToString());
                }
                
                l._backgroundTransform.gameObject.SetActive(true);
            }

            // Init ends with no target sprite and both button panels faded out; PresentNewTarget
            // and the phase methods bring them back.
            _targetMover.ShowSprite(false);
            _attackButton.FadePanelTo(0, true);
            _hideButton.FadePanelTo(0, true);
        }

        public void OnFinishedFinalSwipeForLevel()
        {
            // Both swipe UIs fade out with a zero-length fade.
            _attackUI.FadeTo(0, true, 0.0f, true);
            _hideUI.FadeTo(0, true, 0.0f, true);
        }

        public void OnFinishSwipe()
        {
            // The attack button comes back only while the target still has hit points above zero;
            // otherwise only the swipe is cleared.
            if (CBGameModel.instance._currentLevel._target._hitPoints > 0)
            {
                _attackButton.ShowButton();
            }

            ClearSwipe();
        }

        public bool ShowTutorialPopup(string name)
        {
            return _tutorialSeries.StartPopup(name, true);
        }

        public IEnumerator<float> OnLevelStartRoutine()
        {
            // The quick game states and the skip flag skip the whole intro, but the cat idle, the
            // music change and the UI fade below still run.
            bool quick = (CBAppController.instance._gameState == GameState.QUICK_FIRST_LEVEL || 
                CBAppController.instance._gameState == GameState.QUICK_LAST_LEVEL);
            int levelCount = CBGameModel.instance._levelCount;
            if (CBAppController.instance._skipLevelAnimations || quick)
            {
            }
            else
            {
                // Only the first level, count 0, plays the intro here; FinishLevel shows the next
                // level's number and title at the end of each level.
                if (levelCount == 0)
                {
                    // The animations are started without being awaited, under _levelStartTag, and
                    // are paced by fixed waits built from LevelAnimator's entry, text and exit
                    // times plus padding.
                    Timing.RunCoroutine(LevelAnimator.instance.ShowLevel(levelCount), _levelStartTag);
                    yield return Timing.WaitForSeconds(LevelAnimator.instance._animationEntryTime);
                    yield return Timing.WaitForSeconds(0.5f); 
                    // Ok, animation completed!

                    Timing.RunCoroutine(LevelAnimator.instance.ShowMessage(CBGameModel.instance.GetLevelText(levelCount)), _levelStartTag);

                    yield return Timing.WaitForSeconds(LevelAnimator.instance._textShowTime);
                    yield return Timing.WaitForSeconds(1.0f);

                    Timing.RunCoroutine(LevelAnimator.instance.HideMessage(), _levelStartTag);
                    yield return Timing.WaitForSeconds(LevelAnimator.instance._textShowTime);
                    Timing.RunCoroutine(LevelAnimator.instance.HideLevel(), _levelStartTag);
                    yield return Timing.WaitForSeconds(LevelAnimator.instance._animationExitTime);
                }
            }
            
            CatManager.instance.StartIdling();

            if (levelCount == 1)
            {
                // Start the second track:
                CBGameView.instance._music.ChangePlayingTracks(2);
            }

            CBGameView.instance._gameUI.FadeTo(1.0f, false, 1.0f, true);
        }

        public IEnumerator<float> PresentNewTarget()
        {
            // The level's background object is handed to WomanManager to present. After the
            // returned time plus one second it is destroyed, and the level's target sprite, or the
            // boss, is shown on the mover instead.
            CatBattleLevel _current = CBGameModel.instance._currentLevel;
            Transform newTarget = _current._backgroundTransform;
            float presentTime = WomanManager.instance.PresentObject(newTarget);

            yield return Timing.WaitForSeconds(presentTime);

            // Hide whatever sprite we need and show the new item.
            yield return Timing.WaitForSeconds(1.0f);
            CatManager.instance.StartIdling();
            _targetMover.Reset();

            // Destroy the old background
            Destroy(newTarget.gameObject);

            _targetMover.ShowSprite(true);
            if (_current._isBossLevel)
            {
                _targetMover.ChangeToBoss();
            }
            else
            {
                _targetMover.ChangeSprite(_current._targetItemBigSprite);
            }
            
            // The number of life heads is the cat's max hit points minus one, capped at 5: a max
            // of 4 gives 3 heads, and a max of 9 gives 5.
            int catHeads = CBGameModel.instance._currentLevel._cat._maxHitPoints - 1;
            if (catHeads > 5) catHeads = 5;

            LifePointManager.instance.ResetForLevel(catHeads);
        }

        public void TelegraphAttack(float howLong)
        {
            SoundLibrary.instance.PlaySound(new SoundParams("wm_notice", 0.1f, 0.4f));
            WomanManager.instance.TelegraphAttack(howLong);
        }

        public void StartAttackPhase()
        {
            // The attack and hide phases mirror each other: each shows its own button, fades its
            // own panel in and the other panel out, and clears any leftover swipe path.
            CatManager.instance.StartIdling();
            _attackButton.ShowButton();
            _attackButton.FadePanelTo(1.0f);
            _hideButton.FadePanelTo(0.0f);
            ClearSwipe();
        }

        public void ClearSwipe()
        {
            CatSwipeView.instance.ClearSwipe();
        }

        public void StartHidePhase()
        {
            // The hide phase also closes any open tutorial popup, which the attack phase does not.
            _tutorialSeries.FinishedPopup();
            CatManager.instance.StartIdling();
            _hideButton.ShowButton();
            _hideButton.FadePanelTo(1.0f);
            _attackButton.FadePanelTo(0.0f);
            ClearSwipe();
        }

        public void CatReactToHit(float healthRemaining)
        {
            // Hit audio runs as a tagged coroutine, so its delayed sound and music pitch dip don't
            // block this call.
            Timing.RunCoroutine(DoCatHitAudio(healthRemaining), _tag);
            CatHitEffects.instance.ShowCatHPLoss(healthRemaining);
            CBGameModel.instance._wasHitThisLevel = true;

            CatManager.instance.GetHit();

            Camera.main.transform.DOPunchPosition(Vector3.one * 0.1f, 2.0f, 10, 1.0f, false).SetId(_tag);
        }

        public void CatHide()
        {
            CatManager.instance.Perform(CatManager.CatAnim.Hide);
        }

        public void PunchMissText()
        {
            _missParent.DOPunchScale(Vector3.one * 0.1f, 0.25f).SetEase(Ease.OutCubic).SetId(_tag);
        }

        public IEnumerator<float> ShowMiss()
        {
            // Integer Random.Range excludes the upper bound, so the key runs from TC_CAT_MISS_1 to
            // TC_CAT_MISS_ plus _translationPhraseCount, which is 1 to 15 by default.
            _missParent.Find("MissText").GetComponent<KTLocalize>().ChangeKeyAndUpdate(
                "TC_CAT_MISS_" + UnityEngine.Random.Range(1, _translationPhraseCount + 1), false);

            // The text scales in over 0.25 s and punches once when that finishes. It then holds
            // for 1.5 s and shrinks back to zero.
            _missParent.DOScale(Vector3.one, 0.25f).SetEase(Ease.InCubic).OnComplete(PunchMissText).SetId(_tag);

            yield return Timing.WaitForSeconds(1.5f);

            _missParent.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetId(_tag);
        }

        public void ComeBackFromHiding()
        {
            CatManager.instance.Perform(CatManager.CatAnim.Unhide);
        }

        public void StartCatIdling()
        {
            CatManager.instance.StartIdling();
        }

        /// <summary>
        /// Pressing a button hides it and draws a fresh swipe path from the given node positions;
        /// StartHide does the same for the hide button.
        /// </summary>
        public void StartAttack(Vector2[] nodePositions)
        {
            SoundLibrary.instance.PlaySound(new SoundParams("buttonPush", 0.1f, 0.5f)); 
            _attackButton.HideButton();
            ClearSwipe();
            CatSwipeView.instance.ShowSwipe(nodePositions);
        }

        public void StartHide(Vector2[] nodePositions)
        {
            SoundLibrary.instance.PlaySound(new SoundParams("buttonPush", 0.1f, 0.5f)); 
            _hideButton.HideButton();
            ClearSwipe();
            CatSwipeView.instance.ShowSwipe(nodePositions);
        }

        public void ReceiveSwipeInput()
        {
            CatSwipeView.instance.UpdateView();
        }

        public void ShowHumanAttack()
        {
            CatBattleLevel _current = CBGameModel.instance._currentLevel;
            // In boss levels, the target mover moves the boss aside before the woman's attack is
            // shown.
            if (_current._isBossLevel)
            {
                _targetMover.MoveBossOutOfWay();
            }

            WomanManager.instance.ShowAttack();
        }

        public void StopHumanAttack()
        {
            WomanManager.instance.StopAttack();
        }

        public void WomanReactToCat(bool isAngry)
        {
            WomanManager.instance.ReactToCat(isAngry);
        }

        /// <summary>
        /// The swipe reason comes from the model. For attacks, the target's _wasJustHit flag, set
        /// by LevelTarget.ReactToSwipe, decides whether the hit effects, animation and sound play.
        /// </summary>
        public void UpdateFightDataOnFinishSwipe(bool successful, bool wasJustHit = false)
        {
            SwipeReason swipeReason = CBGameModel.instance._currentSwipeReason;
            if (swipeReason == SwipeReason.ATTACK)
            {
                // Update our attack items:
                float percent = CBGameModel.instance.GetTargetHealthPercent();
                if (CBGameModel.instance._currentLevel._target._wasJustHit)
                {
                    bool superAttack = CBGameModel.instance.IsSuperAttack();
                    if (!superAttack)
                    {
                        // Only hits that are not super attacks set _normalHitThisLevel.
                        CBGameModel.instance._normalHitThisLevel = true;
                    }

                    CatHitEffects.instance.ShowHit(superAttack);

                    _targetMover.ReceiveHPPercent(percent);
                    CatManager.instance.Perform(CatManager.CatAnim.Attack);
                    SoundLibrary.instance.PlaySound(new SoundParams(superAttack ? "cat_atk_pw" : "cat_atk", 0.1f, 0.5f));
                    // Once the target's health percent reaches zero or below, the delayed fall and
                    // explosion sequence starts.
                    if (percent <= 0)
                    {
                        Timing.RunCoroutine(ShowTargetExplosion(), _tag);
                    }
                }
            }
            else if (swipeReason == SwipeReason.HIDE)
            {
                // After a hide swipe, the life display is refreshed from the cat's health percent,
                // whether or not the cat was hit.
                LifePointManager.instance.ShowNewLifePercent(CBGameModel.instance.GetCatHealthPercent());
            }

            // A failed swipe of either kind plays the miss sound and shows the miss text.
            if (!successful)
            {
                SoundLibrary.instance.PlaySound(new SoundParams("miss", 0.1f, 1.0f));
                Timing.RunCoroutine(ShowMiss(), _tag);
            }
        }

        public IEnumerator<float> ShowTargetExplosion()
        {
            // Ok, show the cat hit, then the show the wood chips and destroy:
            yield return Timing.WaitForSeconds(0.5f);

            // The falling sound plays 0.5 s after the hit, and the explosion effect follows 4 s
            // later.
            SoundLibrary.instance.PlaySound(new SoundParams("item_falling", 0.1f, 0.5f));
            
            yield return Timing.WaitForSeconds(4.0f);
            CatHitEffects.instance.ShowItemExplode();
        }

        public void ShowButtons(bool showing)
        {
            if (showing)
            {
                _attackButton.ShowButton();
                _hideButton.ShowButton();
            }
            else
            {
                _attackButton.HideButton();
                _hideButton.HideButton();
            }
        }

        public void CleanUpLevel()
        {
            _attackButton.FadePanelTo(0);
            _hideButton.FadePanelTo(0);

            _attackButton.ShowButton();
            _hideButton.ShowButton();
            ClearSwipe();
            // The knob and bar are reset to 0% finished, drawn as the hide phase in hard mode and
            // as the attack phase otherwise.
            DoPhaseKnob(0, CBGameModel.instance._hardMode ? "hide" : "attack");
        }

        public IEnumerator<float> KillDodge()
        {
            // The hide button shows again and the unhide animation plays; after 1.5 s the cat goes
            // back to idling.
            _hideButton.ShowButton();
            CatManager.instance.Perform(CatManager.CatAnim.Unhide);
            yield return Timing.WaitForSeconds(1.5f);
            CatManager.instance.StartIdling();
        }

        /// <summary>
        /// The score value the last point sound was played for, so GetScoreString plays at most one
        /// sound per change in the shown value.
        /// </summary>
        int lastScore;

        /// <summary>
        /// As percent goes from 0 to 1, l (the level points) counts down to 0 while the total moves
        /// from p to f, each rounded to the nearest whole number. Example: l=20, p=100, f=120 at
        /// percent 0.25 gives 15 and 105.
        /// </summary>
        public string GetScoreString(int l, int f, int p, float percent)
        {
            // Both numbers are filled to the digit count of the final total f, so the text keeps a
            // steady width while counting.
            int fromLength = f.ToString().Length;

            int lerpedScore = Mathf.FloorToInt(Mathf.Lerp(l, 0, percent) + 0.5f);
            int lerpedTotal = Mathf.FloorToInt(Mathf.Lerp(p, f, percent) + 0.5f);

            // There is no sound at percent 0. After that, one sound plays per new value, and its
            // first SoundParams value rises from 0 toward 0.1 as the remaining score nears 0.
            if (lerpedScore != lastScore && percent != 0)
            {
                lastScore = lerpedScore;
                SoundLibrary.instance.PlaySound(new SoundParams("pointGet", Mathf.Lerp(0, 0.1f, 1 - (lerpedScore / (float)l)), 0.6f));
            }

            string lerpedScoreStr = StringUtils.ZFillNumber(lerpedScore, " ", fromLength);

            string lerpedTotalStr = StringUtils.ZFillNumber(lerpedTotal, " ", fromLength);

            return (string.Format("{0} {1} ({2} {3})", _translatedPoints, lerpedScoreStr, _translatedTotal, lerpedTotalStr));
        }

        public IEnumerator<float> FinishLevel()
        {
            // The game UI fades out and the cat hides. Then the next level number appears with a
            // score message that counts the level points into the total.
            _gameUI.FadeTo(0, false, 1.0f, true);

            CatManager.instance.Perform(CatManager.CatAnim.LevelHide);
            yield return Timing.WaitForSeconds(0.5f);

            // level is the next level's index, used later for its title text.
            int level = CBGameModel.instance._levelCount + 1;

            int levelScore = CBGameModel.instance.GetLevelTimeBonus();

            int finalScore = CBGameModel.instance.GetGameScore();
            int prevScore = CBGameModel.instance.GetPreviousLevelScore();

            // Unlike OnLevelStartRoutine, these animations are awaited with WaitUntilDone.
            yield return Timing.WaitUntilDone(LevelAnimator.instance.ShowLevel(CBGameModel.instance._levelCount + 1), _tag);

            string scoreString = GetScoreString(levelScore, finalScore, prevScore, 0);
            
            yield return Timing.WaitUntilDone(LevelAnimator.instance.ShowMessage(scoreString), _tag);

            // We scale the count time by the level score. Effectively
            // we want a maximum of 4 seconds to count through points.

            // Capping the time to max of 4 seconds.
            float totalTime = _timePerPoint * levelScore;
            // Hard mode halves the count time before the cap. Example: 30 points at 0.1 s take 3
            // s, or 1.5 s in hard mode; 60 points would take 6 s and are capped to 4 s.
            if (CBGameModel.instance._hardMode) totalTime *= 0.5f;
            if (totalTime > _maxScoreCountTime) totalTime = _maxScoreCountTime;

            // Divide the total time by the level score to get what each point
            // change should be.
            float realTimePerPoint = totalTime / levelScore;
            // Each step evaluates _scoreCurve at i/levelScore, so the pace follows the curve. The
            // loop stops short of 1.0, so the last value shown uses the curve at
            // (levelScore-1)/levelScore. With a levelScore of 0 the loop is skipped.
            for (int i = 0; i < levelScore; i++)
            {
                float percentThrough = _scoreCurve.Evaluate(i / (float)levelScore);
                string thisScoreString = GetScoreString(levelScore, finalScore, prevScore, percentThrough);
                LevelAnimator.instance.SetMessage(thisScoreString);
                yield return Timing.WaitForSeconds(realTimePerPoint);
            }

            // The boss level ends the game: after the wait, the UIOverlay fader fades in over 1 s
            // while global volume falls from 1, frame by frame.
            if (CBGameModel.instance._currentLevel._isBossLevel)
            {
                // Ok, this is the end! Just wait 2 seconds and then fade everything to black and end.
                yield return Timing.WaitForSeconds(2.0f);

                float exitTime = 1.0f;
                float counter = 0;

                var window = GameObject.Find("UIOverlay").GetComponent<UIFader>();
                window.FadeTo(1, false, exitTime, true);
                
                while (counter < exitTime)
                {
                    // Decrease the sound level.
                    SoundLibrary.instance.SetGlobalVolume(1.0f - (counter / exitTime));
                    counter += Time.deltaTime;

                    yield return Timing.WaitForOneFrame;
                }
            }
            else
            {
                yield return Timing.WaitForSeconds(0.5f);
                yield return Timing.WaitUntilDone(LevelAnimator.instance.HideMessage(), _tag);

                // The track count alternates with the level count: an even count gives 2 and an
                // odd count gives 3.
                int tracks = (CBGameModel.instance._levelCount % 2) + 2;
                print("CHANGED TO TRACKS: " + tracks);
                _music.ChangePlayingTracks(tracks);

                yield return Timing.WaitUntilDone(LevelAnimator.instance.ShowMessage(CBGameModel.instance.GetLevelText(level)), _tag);
                yield return Timing.WaitForSeconds(1.0f);
                yield return Timing.WaitUntilDone(LevelAnimator.instance.HideMessage(), _tag);

                yield return Timing.WaitUntilDone(LevelAnimator.instance.HideLevel(), _tag);

                _gameUI.FadeTo(1, false, 1.0f, true);
            }
  
            // The cat's level-show animation plays at the end of both branches.
            CatManager.instance.Perform(CatManager.CatAnim.LevelShow);
        }

        private IEnumerator<float> DoCatHitAudio(float healthRemaining)
        {
            float pitchTime = 1.0f;
            yield return Timing.WaitForSeconds(0.25f);

            // Health at or below 0.1 plays the defeat sound, and anything higher plays the hit
            // sound. The music then pitches to 0.4 over 1 s, holds for 1.5 s, and returns to its
            // starting pitch.
            if (healthRemaining <= 0.1f)
            {
                // He's dead!
                SoundLibrary.instance.PlaySound(new SoundParams("cat_defeat", 0.1f, 0.6f));
            }
            else
            {
                SoundLibrary.instance.PlaySound(new SoundParams("cat_hit", 0.05f, 0.9f));
            }

            _music.PitchTo(0.4f, pitchTime);

            yield return Timing.WaitForSeconds(pitchTime * 1.5f);

            _music.PitchTo(_music._startingPitch, pitchTime);
        }

        /// <summary>
        /// Places the knob and scales the bar for a phase's progress. For attack, adjPercent is 1
        /// minus the progress and the knob keeps its normal x scale; any other name runs forward
        /// with the knob mirrored. Example: attack at 0.25 gives adjPercent 0.75, a knob at
        /// GetLerped(0.75) and a bar x scale of 0.25.
        /// </summary>
        void DoPhaseKnob(float percentFinished, string phaseName)
        {
            Vector3 knobPos = _phaseKnob.transform.position;
            float adjPercent = percentFinished;

            Vector3 scale = _phaseKnob.transform.localScale;

            if (phaseName == "attack")
            {
                adjPercent = 1.0f - percentFinished;
                scale.x = _origPhaseKnobX;
            }
            else
            {
                scale.x = -_origPhaseKnobX;
            }

            knobPos.x = _phaseKnobRange.GetLerped(adjPercent);

            _phaseBar.localScale = new Vector3((1.0f - adjPercent), _phaseBar.localScale.y, 1.0f);
            _phaseKnob.rectTransform.localScale = scale;
            _phaseKnob.rectTransform.position = knobPos;
        }

        public void UpdateCurrentPhase()
        {
            // Redraws the knob from the current phase's finished fraction and name.
            FightPhase p = CBGameModel.instance._currentPhase;

            float percent = p.GetPercentFinished();
            DoPhaseKnob(percent, p._name);
        }

        public void UpdateParallaxStack()
        {
            // Passes the model's screen percent position to the kitchen parallax layers.
            _kitchenStack.UpdateStack(CBGameModel.instance.GetScreenPercentPosition());
        }
    }
}
