using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace TroubleCat
{
    /// <summary>
    /// Runs the fight. Level after level the woman presents the item, then attack and hide phases
    /// take turns (hard mode opens with hide) until the item falls or the cat runs out of hearts.
    /// Winning the last level, or losing any, ends in the TroubleCatGameOver scene with the result
    /// and the score.
    /// </summary>
    public class CBGameController : SingletonKTBehavior<CBGameController>
    {
        string _tag;
        string _dodgeTag;

        public void Init(bool isTutorial, bool isHard)
        {
            _tag = Routines.GetTag(this, "cbgc");
            _dodgeTag = Routines.GetTag(this, "cbgcdo");
            CBGameModel.instance.Init(isTutorial, isHard);
            CBGameView.instance.Init();
            // The fight is play proper: a fresh demo's timer starts here, on the scene's controller.
            if (CBAppController.instance.ConsumeDemoTimerModal(true)) CBAppController.instance.StartDemoTimer();
            Timing.RunCoroutine(GameRoutine(), _tag);
        }

        /// <summary>
        /// Callback of the tutorial popups: a popup closes only when the model lets it, so the attack
        /// and hide popups stay until their button has been pressed.
        /// </summary>
        public bool TutorialPopupComplete(string popupName, int ndx)
        {
            return CBGameModel.instance.TryFinishingTutorialPopup(popupName, ndx);
        }

        IEnumerator<float> GameRoutine()
        {
            CBGameModel m = CBGameModel.instance;
            CBGameView v = CBGameView.instance;
            LevelResult result = LevelResult.LOST;

            while (m.NextLevel() != null)
            {
                m.OnLevelStart();
                yield return Timing.WaitUntilDone(v.OnLevelStartRoutine(), _tag);
                yield return Timing.WaitUntilDone(v.PresentNewTarget(), _tag);

                bool attacking = !m._hardMode;
                while (m.IsFighting())
                {
                    yield return Timing.WaitUntilDone(attacking ? AttackPhase() : HidePhase(), _tag);
                    attacking = !attacking;
                }

                result = m.GetBattleResult();
                Timing.KillCoroutines(_dodgeTag);
                v.OnFinishedFinalSwipeForLevel();
                m.CleanUpLevel();
                v.CleanUpLevel();
                if (result == LevelResult.LOST)
                {
                    // Time to see the cat go down before the scene fades.
                    yield return Timing.WaitForSeconds(2f);
                    break;
                }

                Goals.instance.Consume(DBKey.GOAL_TC_DESTROYED_10_ITEMS);
                // The goal reads this level's hit flags, which Finishlevel clears.
                DBKey? goal = m.GetFinishedLevelGoal();
                m.Finishlevel();
                if (goal != null)
                {
                    Goals.instance.Consume(goal.Value);
                }
                yield return Timing.WaitUntilDone(v.FinishLevel(), _tag);
            }

            if (result == LevelResult.WON_GAME)
            {
                DB.SetPref(DBKey.TC_FinishedGameBefore, true);
                Goals.instance.Consume(m._hardMode ? DBKey.GOAL_TC_HARD_FINISH : DBKey.GOAL_TC_EASY_FINISH);
            }
            SceneChangeParams scp = new SceneChangeParams(GameScene.TroubleCatGameOver);
            scp.Add(DBKey.TC_GameResult, result.ToString());
            scp.Add(DBKey.TC_GameScore, m.GetGameScore().ToString());
            CBAppController.instance.SetRemainingDemoTime();
            App.instance.ChangeScene(scp);
        }

        IEnumerator<float> AttackPhase()
        {
            CBGameModel m = CBGameModel.instance;
            m.StartAttackPhase(m._currentLevel._attackTime);
            CBGameView.instance.StartAttackPhase();
            yield return Timing.WaitUntilDone(Fight(m._currentLevel._attackTime), _tag);
        }

        /// <summary>
        /// The woman telegraphs, then turns for each of her attacks. A hide swipe that beats her
        /// accuracy keeps the cat safe from one attack, or until the dodge goes stale.
        /// </summary>
        IEnumerator<float> HidePhase()
        {
            CBGameModel m = CBGameModel.instance;
            CBGameView v = CBGameView.instance;
            CatBattleLevel level = m._currentLevel;
            float telegraphTime = level.GetTelegraphTime();
            m.StartHidePhase(telegraphTime + level._hideTime);
            v.StartHidePhase();
            v.TelegraphAttack(telegraphTime);
            yield return Timing.WaitUntilDone(Fight(telegraphTime), _tag);

            foreach (HumanAttack attack in level.GetRandomHumanAttacks())
            {
                yield return Timing.WaitUntilDone(Fight(attack.GetDelay()), _tag);
                v.ShowHumanAttack();
                yield return Timing.WaitUntilDone(Fight(attack.GetTurnAroundTime()), _tag);

                bool hit = m.TryHitCat(attack);
                Timing.KillCoroutines(_dodgeTag);
                if (hit)
                {
                    v.CatReactToHit(m.GetCatHealthPercent());
                    LifePointManager.instance.ShowNewLifePercent(m.GetCatHealthPercent());
                }
                v.WomanReactToCat(!hit);
                yield return Timing.WaitUntilDone(Fight(attack.GetReactionTime()), _tag);
                v.StopHumanAttack();
                if (!m.IsFighting())
                {
                    yield break;
                }
                v.ComeBackFromHiding();
                v.ShowButtons(true);
            }

            FightPhase phase = m._currentPhase;
            yield return Timing.WaitUntilDone(Fight((1f - phase.GetPercentFinished()) * phase._length), _tag);
            // A dodge left over doesn't carry into the next hide phase.
            Timing.KillCoroutines(_dodgeTag);
            m.KillDodge();
            v.ComeBackFromHiding();
        }

        /// <summary>
        /// Plays the fight for this many seconds, not counting time a tutorial popup holds, or until
        /// the level is decided.
        /// </summary>
        IEnumerator<float> Fight(float seconds)
        {
            CBGameModel m = CBGameModel.instance;
            while (seconds > 0 && m.IsFighting())
            {
                if (m.CanTickPhase())
                {
                    m._currentPhase.Tick(Time.deltaTime);
                    seconds -= Time.deltaTime;
                }
                FightFrame();
                yield return Timing.WaitForOneFrame;
            }
        }

        void FightFrame()
        {
            CBGameModel m = CBGameModel.instance;
            CBGameView v = CBGameView.instance;
            v.UpdateCurrentPhase();
            v.UpdateParallaxStack();
            v._tutorialSeries.UpdatePopups();
            if (!m._isPausedForTutorial)
            {
                if (m._currentSwipeReason == SwipeReason.HIDE)
                {
                    ShowTutorial("TUTORIAL_HIDEPHASE");
                }
                else if (!ShowTutorial("TUTORIAL_ATTACK"))
                {
                    ShowTutorial("TUTORIAL_SWIPE");
                }
            }

            if (m.CanSwipe())
            {
                if (m._inputPhase == SwipeInputPhase.READY)
                {
                    m.StartSwipe();
                }
                m.ReceiveSwipeInput();
                v.ReceiveSwipeInput();
            }
            else if (m.FinishedSwipe())
            {
                FinishSwipe();
            }
        }

        void FinishSwipe()
        {
            CBGameModel m = CBGameModel.instance;
            CBGameView v = CBGameView.instance;
            m.OnFinishSwipe();
            bool successful = m.UpdateFightDataOnFinishSwipe();
            v.UpdateFightDataOnFinishSwipe(successful);
            v.OnFinishSwipe();

            if (m._currentSwipeReason == SwipeReason.HIDE && successful)
            {
                v.CatHide();
                Timing.RunCoroutine(DodgeGoesStale(m._currentLevel._cat._dodgeStaleTime), _dodgeTag);
                return;
            }
            if (m._currentSwipeReason == SwipeReason.ATTACK && !successful && m._tutorialActive)
            {
                m.ResetAttackTutorial();
                ShowTutorial("TUTORIAL_SWIPEBAD");
            }
            if (m.IsFighting())
            {
                v.ShowButtons(true);
            }
        }

        IEnumerator<float> DodgeGoesStale(float staleTime)
        {
            yield return Timing.WaitForSeconds(staleTime);
            CBGameModel.instance.KillDodge();
            Timing.RunCoroutine(CBGameView.instance.KillDodge(), _tag);
        }

        /// <summary>
        /// The Attack and Hide buttons' onClick: lays out a new swipe path for the current phase.
        /// </summary>
        public void OnClickAttackOrHide()
        {
            CBGameModel m = CBGameModel.instance;
            if (m._currentSwipeReason == SwipeReason.ATTACK)
            {
                CBGameView.instance.StartAttack(m.StartAttack());
            }
            else
            {
                CBGameView.instance.StartHide(m.StartHide());
            }
        }

        /// <summary>
        /// Shows a tutorial popup once, holding the phase until the popup is finished.
        /// </summary>
        bool ShowTutorial(string popupName)
        {
            CBGameModel m = CBGameModel.instance;
            if (!m.CanShowTutorialPopup(popupName))
            {
                return false;
            }
            m._tutorialFlags[popupName] = true;
            if (!CBGameView.instance.ShowTutorialPopup(popupName))
            {
                return false;
            }
            m._isPausedForTutorial = true;
            m._currentPhase.Pause();
            return true;
        }
    }
}
