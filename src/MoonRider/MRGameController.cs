using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace MoonRider
{
    /// <summary>
    /// Scene controller for the moon ride: starts the model and view, runs the comic, title,
    /// calibration, tutorial and levels in turn, and handles the moon's death and respawn.
    /// </summary>
    public class MRGameController : KTController<MRGameController>, IControllable
    {
        private string _tag;

        public override void Begin(SceneChangeParams s)
        {
            base.Begin(s);
            _tag = Routines.GetTag(this, "mrgc");
            MRGameModel.instance.Init();
            MRGameView.instance.Init();

            // The title level is built before the comic, so the street is in place behind it.
            MRGameModel.instance.LoadTitleLevel();
            MRGameView.instance.OnStartNewLevel(MRGameModel.instance._currentMoonRideLevel);
            while (MRGameView.instance.TryToBuildLevel(true) > 0) { }

            Timing.RunCoroutine(GameRoutine(), _tag);
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        IEnumerator<float> GameRoutine()
        {
            MRGameModel m = MRGameModel.instance;
            MRGameView v = MRGameView.instance;

            // The comic ends when it is played through or tapped away; both clear _isInComic.
            if (m._skipTitle)
            {
                v.SkipComicIntro(true);
            }
            else
            {
                Timing.RunCoroutine(v.ShowComicIntro(), _tag);
                while (m._isInComic) { yield return Timing.WaitForOneFrame; }
            }
            m._isInComic = false;

            v.StartCar();
            v.TurnCarNoise(true);
            m.SetCarSpeed(m._currentMoonRideLevel._carSpeed);
            if (!m._skipTitle)
            {
                yield return Timing.WaitUntilDone(v.ShowWritingRoutine("tWriting"), _tag);
                yield return Timing.WaitForSeconds(m._currentMoonRideLevel._timeLength);
                yield return Timing.WaitUntilDone(v.StopWritingRoutine("tWriting"), _tag);
            }

            // Calibration: the tilt has to go two ways, then bring the moon to the right of the
            // screen (PassedAccelerometerTest).
            m._canControlMoon = true;
            m._accelInput._checkForMovement = true;
            v.ShowCalibration();
            yield return Timing.WaitUntilDone(v.ShowWritingRoutine("accelerometerAppear"), _tag);
            Timing.RunCoroutine(v.ShowWritingRoutine("accelerometerTurn"), _tag);
            while (!m.PassedAccelerometerTest())
            {
                v.UpdateCalibrationCloseness(m.GetCalibrationCloseness());
                yield return Timing.WaitForOneFrame;
            }
            v.StopCalibration();
            Timing.RunCoroutine(v.StopWritingRoutine("accelerometerAppear"), _tag);
            Timing.RunCoroutine(v.StopWritingRoutine("accelerometerTurn"), _tag);

            // The tutorial runs until the moon reaches its finish detector (OnFinishedTutorial).
            if (!m.IsTutorialComplete())
            {
                m._isInTutorial = true;
                m.LoadTutorialLevel();
                v.OnStartNewLevel(m._currentMoonRideLevel);
                m.SetCarSpeed(m._currentMoonRideLevel._carSpeed);
                while (TutorialBuildingView.instance == null) { yield return Timing.WaitForOneFrame; }
                v.ShowTutorialBuilding(true);
                v.EnableTutorialColliders(true);
                v.RaiseTutorialShades();
                while (m._isInTutorial) { yield return Timing.WaitForOneFrame; }
            }

            // Play proper begins with the first level: a fresh demo's timer starts here.
            if (ConsumeDemoTimerModal(true)) StartDemoTimer();
            while (true)
            {
                m.GetNextLevel();
                v.OnStartNewLevel(m._currentMoonRideLevel);
                v.CleanStars();
                yield return Timing.WaitForSeconds(m._currentMoonRideLevel._timeLength);
            }
        }

        /// <summary>
        /// A completely covered moon dies. Otherwise the coverage may earn a danger goal.
        /// </summary>
        private void OnEveryFrame()
        {
            MRGameModel m = MRGameModel.instance;
            MRGameView v = MRGameView.instance;
            m._accelInput.UpdateInput();
            m.UpdateCarPosition();
            m.UpdateMoonVector();
            m.UpdateImmersionLevel();
            m.UpdateLitObjects();
            m.UpdateParallaxers();
            m.UpdateBirds();
            m.EnableCloseColliders();
            m.CleanBuiltObjects();
            v.TryToBuildLevel();
            v.UpdateViews();

            if (m._currMoonState != MoonState.ALIVE) { return; }
            if (v.IsCompletelyCovered())
            {
                KillMoon();
                return;
            }
            DBKey? goal = m.GetCoverageTag(v.GetPercentProbesTriggered());
            if (goal != null) { Goals.instance.Consume(goal.Value); }
        }

        /// <summary>
        /// The score is the stars collected in this life. The view goes first because the model's
        /// OnMoonDeath replaces the collected-star list that the view walks.
        /// </summary>
        private void KillMoon()
        {
            MRGameModel m = MRGameModel.instance;
            m._currMoonState = MoonState.DEAD;
            if (!m._isInTutorial && ++m._deathCount == 5) { Goals.instance.Consume(DBKey.GOAL_MR_DIE_5_TIMES_1_GAME); }
            MRGameView.instance.OnMoonDeath();
            bool wasBest = m.OnMoonDeath(m._numStarsCollected);
            if (m._isInTutorial) { MRGameView.instance.ShowTutorialText(m.GetTutorialDeathMessage()); }
            Timing.RunCoroutine(RespawnRoutine(wasBest), _tag);
        }

        IEnumerator<float> RespawnRoutine(bool wasBest)
        {
            MRGameModel m = MRGameModel.instance;
            MRGameView v = MRGameView.instance;
            if (!m._isInTutorial)
            {
                yield return Timing.WaitUntilDone(v.ShowScore(wasBest), _tag);
            }
            m._currMoonState = MoonState.RESPAWNING;
            v.OnMoonCanRespawn();
            v.ShowTutorialRespawnArrow(true);
            // The moon has to be steered to the respawn clouds, and no deadly object may cover the
            // marker.
            while (!m.CanRespawn() || !v.CanRespawn()) { yield return Timing.WaitForOneFrame; }
            v.ShowTutorialRespawnArrow(false);
            v.OnMoonRespawn();
            m._currMoonState = MoonState.ALIVE;
        }

        public GameObject OnMakeLevelObject(MRObjectType t, float nextX)
        {
            return MRGameView.instance.OnMakeLevelObject(t, nextX);
        }

        public void MadeObjectThatCanKillMoon(GameObject obj)
        {
            MRGameModel.instance.AddCollidersThatCanKillMoon(obj.transform);
        }

        public void AddImmersion()
        {
            MRGameModel.instance.AddImmersion();
        }

        /// <summary>
        /// A new star may complete a collection with the stars already held; they then combine.
        /// </summary>
        public void OnStarCollected(StarBehavior star)
        {
            MRGameModel.instance.OnStarCollected(star);
            Goals.instance.Consume(DBKey.GOAL_MR_GOT_1000_TOTAL);
            MRGameModel.instance.CleanCollectedStars();
            MRGameView.instance.CombineStarCollection();
            DBKey? goal = MRGameModel.instance.GetStarGoal();
            if (goal != null) { Goals.instance.Consume(goal.Value); }
        }

        public void OnFinishedTutorial()
        {
            MRGameModel.instance.OnTutorialComplete();
            Goals.instance.Consume(DBKey.GOAL_MR_FINISH_TUTORIAL);
            MRGameModel.instance._isInTutorial = false;
            MRGameView.instance.EnableTutorialColliders(false);
            MRGameView.instance.ShowTutorialBuilding(false);
        }

        public void OnExplainStars_Tutorial()
        {
            MRGameView.instance.ShowTutorialText("MR_TUTORIAL_STARS");
        }

        public void TappedScreenDuringComicIntro()
        {
            MRGameView.instance.SkipComicIntro(false);
            MRGameModel.instance._isInComic = false;
        }

        public void CompletedWatchingComicIntroWithoutSkipping()
        {
            Goals.instance.Consume(DBKey.GOAL_MR_WATCH_COMIC_2X);
            MRGameModel.instance._isInComic = false;
        }

        public void OnSurprisedBird()
        {
            Goals.instance.Consume(DBKey.GOAL_MR_SURPRISE_5_BIRDS);
        }

        public void DebugKillMoon()
        {
            if (MRGameModel.instance._currMoonState == MoonState.ALIVE)
            {
                KillMoon();
            }
        }

        RoutineManager IControllable._routines
        {
            get { return _routines; }
            set { _routines = value; }
        }

        ModalCallback IControllable._highScoreCallback
        {
            get { return _highScoreCallback; }
            set { _highScoreCallback = value; }
        }

        ModalCallback IControllable._pauseMenuCallback
        {
            get { return _pauseMenuCallback; }
            set { _pauseMenuCallback = value; }
        }
    }
}
