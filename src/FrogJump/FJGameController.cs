/*
 * Runs one Frog Jump level. Begin initialises the model and view singletons, then starts two
 * coroutines: one builds level objects every 0.125 seconds, and one runs per-frame updates, which
 * wait until that build has run once. Behaviours report gameplay events (jumps, landings, swims,
 * flies, reward distance) through public handlers. Each handler updates FJGameModel, then
 * FJGameView, and sometimes offers advice. ConsumeAdvice shows at most one advice message at a
 * time and hides it after eight seconds. Ending a mission runs a coroutine that records goals, may
 * show high scores, and then changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MEC;
using FrogJump;

namespace FrogJump
{

	public class FJGameController : KTController<FJGameController>, IControllable
	{
		/// <summary>
		/// Set by BuildLevelRoutine after its first timed build pass. Until then OnEveryFrame skips
		/// the model and view updates.
		/// </summary>
		private bool ready = false;
		/// <summary>
		/// Coroutine tags. _adviceTag groups the advice auto-hide timer, _instructionsTag is killed
		/// on every jump, and _tag groups the level's long-running routines.
		/// </summary>
		private string _adviceTag;
		private string _instructionsTag;
		private string _tag;

		public FJGameController()
		{
			
		}

		override public void Begin(SceneChangeParams s)
		{
			base.Begin(s);
			// The tags are fetched before any coroutine below is started, because every
			// RunCoroutine call here passes one of them.
			_adviceTag = Routines.GetTag(this, "fja");	
			_instructionsTag = Routines.GetTag(this, "fji");	
			_tag = Routines.GetTag(this, "fjgcup");	
			// The model is initialised before the view and before the build routine, since
			// PrewarmLevel reads model state.
			FJGameModel.instance.Init(s);
			FJGameView.instance.Init();

			// prebuild level
			Timing.RunCoroutine(this.BuildLevelRoutine(), _tag);

			KTAnalytics.instance.Event_ReachLevel(FJGameModel.instance._currentMissionIndex);
			FJGameView.instance.ShowTitle(FJGameModel.instance._showTitle);
			// With no title shown, play starts at once. Otherwise OnFinishIntro starts it later.
			if(! FJGameModel.instance._showTitle) {
				OnStartPlaying();
			}

			if(FJGameModel.instance.CanThrowItem()) {
				print ("THROWING ITEM");
				FJGameView.instance.ThrowItem();
			}

			Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
		}

		/// <summary>
		/// Waits 5 seconds before the first gust. The gauge is then visible for about 11 seconds (1
		/// + 10), followed by a gap. Range(45,60) with ints excludes 60, so the gap is 45 to 59
		/// whole seconds. The loop never ends on its own.
		/// </summary>
		public IEnumerator<float> WindRoutine() {
			yield return Timing.WaitForSeconds(5);
			while(true) {
				FJGameModel.instance.SetWindTarget();
				FJGameView.instance.ShowWindGuage(true);
				yield return Timing.WaitForSeconds(1);
				// Tried one second after the gauge appears. It is skipped if other advice is
				// already showing.
				ConsumeAdvice("windPanel");
				yield return Timing.WaitForSeconds(10);
				FJGameView.instance.ShowWindGuage(false);
				yield return Timing.WaitForSeconds(UnityEngine.Random.Range(45,60));
			}
		}

		public void OnFinishIntro() {
			OnStartPlaying();
		}

		public void FellOffSinkingPlatform() {
			FJGameModel.instance.FellOffSinkingPlatform();
		}

		/// <summary>
		/// Tries "start" first and returns if it was shown. Mission 0 then tries a numbered
		/// restartFirstLevel key without returning. Later missions return if "restart" was shown.
		/// The status is hidden only when no advice caused a return.
		/// </summary>
		private void OnStartPlaying() {
			if(FJGameModel.instance._currentMission._windy) {
				Timing.RunCoroutine(WindRoutine(), _tag);
			}
			if(ConsumeAdvice("start")) {
				return;
			}
			if(FJGameModel.instance._currentMissionIndex == 0) {
				ConsumeAdvice(FJGameModel.instance.GetNumberedKey("restartFirstLevel"));
			}
			else {
				if(ConsumeAdvice("restart")) {
					return;
				}
			}
			FJGameView.instance.ShowStatus(false, "OnStartPlaying");
		}

		public void BeforeFrogJump() {
			// First jump
			if(FJGameModel.instance.ConsumeFirstJump()) {
				Timing.RunCoroutine(this.OnFirstJumpRoutine(), _tag);
			}
		}

		IEnumerator<float> OnFirstJumpRoutine() {
			yield return Timing.WaitForSeconds(2);
			FJGameView.instance.FirstJumpAdvice();
			yield return Timing.WaitForSeconds(2);
			// The argument is true for every mission after the first.
			if(ConsumeDemoTimerModal(FJGameModel.instance._currentMissionIndex > 0)) {
				StartDemoTimer();
			}
		}

		public void HideAdvice(bool immediately = false) {
			FJGameView.instance.HideAdvice(immediately);
			// Killing the timer stops an earlier auto-hide from cutting short later advice.
			Timing.KillCoroutines(_adviceTag);
		}

		/// <summary>
		/// Returns false when advice is already showing, when the key is null or empty, or when the
		/// model refuses the key. On true, it shows the advice, starts the 8-second hide timer and
		/// marks advice as showing. Callers use the result to decide whether to offer further
		/// advice.
		/// </summary>
		public bool ConsumeAdvice(string key) {
			if(FJGameModel.instance._showingAdvice) {
				return false;
			}
			if(string.IsNullOrEmpty(key)) {
				return false;
			}
			if(FJGameModel.instance.ConsumeAdvice(key)) {
				print("SHOWING ADVICE: " + key);
				FJGameView.instance.ShowAdvice(key);
				Timing.RunCoroutine(HideAdviceRoutine(), _adviceTag);
				FJGameModel.instance.SetShowingAdvice(true);
				return true;
			}
			return false;
		}

		IEnumerator<float> HideAdviceRoutine() {
			yield return Timing.WaitForSeconds(8f);
			HideAdvice();
		}

		public void PrewarmLevel() {
			FJGameModel.instance.UpdateModel();
			this.TryToBuildLevel(true);
		}

		public void OnReadyForReward() {
			DBug.print("FJGameController: OnReadyForReward");
			GameObject reward = FJGameView.instance.MakeReward();
			FJGameModel.instance.SetLastRewardX(reward);
			// Boss advice appears only once firstBoss can no longer be consumed, and then with
			// about 50% chance.
			if(! FJGameModel.instance.CanConsumeAdvice("firstBoss") && UnityEngine.Random.value > 0.5f) {
				ConsumeAdvice(FJGameModel.instance.GetNumberedKey("boss"));
			}
		}

		/// <summary>
		/// Clears built objects, then for each object type in use calls MakeNew repeatedly until
		/// CanPlaceNext is false. Returns the number made, which the callers here ignore.
		/// </summary>
		int TryToBuildLevel(bool isPrewarming = false) {
			int count = 0;
			FJGameModel.instance.CleanBuiltObjects();

			foreach(FJObject obj in FJGameModel.instance._objectsCurrentlyUsing) {
				// After the mission is finished this pass, no further platforms are spawned.
				if(obj._name == FJObjectType.PLATFORM && FJGameModel.instance._finishedMissionThisTime) {
					continue;
				}
				// This loop ends only when MakeNew changes what CanPlaceNext checks.
				while(obj.CanPlaceNext()) {
					obj.MakeNew(isPrewarming);
					count++;
				}
			}

			return count;
		}

		/// Basic platform creation.
		public GameObject OnMakePlatform(float x) {
			GameObject g = FJGameView.instance.MakeNewPlatform(x);
			// The view may return null, and only non-null platforms are recorded in the model.
			if(g != null) {
				FJGameModel.instance.MadePlatform(g);
			}
			return g;
		}

		public GameObject OnMakeFly(float x) {
			return FJGameView.instance.MakeNewFly(x);
		}

		public GameObject OnMakeRock(float x) {
			return FJGameView.instance.MakeRock(x);
		}

		public GameObject OnMakeReed(float x) {
			GameObject g = FJGameView.instance.MakeReed(x);
			FJGameModel.instance.NewShiverable(g.transform);
			return g;
		}

		public GameObject OnMakeMiddleLily(float x) {
			GameObject g;
			// An unusual object replaces the lily at x when the model allows it. Unusual objects
			// are not registered as shiverable.
			if(FJGameModel.instance.CanPlaceUnusualObj(x)) {
				g = FJGameView.instance.MakeUnusualObject(x);
			}
			else {
				g = FJGameView.instance.MakeMiddleLily(x);
				FJGameModel.instance.NewShiverable(g.transform);
			}
			return g;
		}

		public GameObject OnMakeCloud(float x) {
			GameObject g;
			if(FJGameModel.instance.CanPlaceUnusualSkyObj(x)) {
				g = FJGameView.instance.MakeUnusualSkyObject(x);
			}
			else {
				g = FJGameView.instance.MakeCloud(x);
			}
			return g;
		}

		public GameObject OnMakeForest(float x) {
			GameObject g = FJGameView.instance.MakeBGTree(x);
			FJGameModel.instance.NewShiverable(g.transform);
			return g;
		}

		public IEnumerator<float> BuildLevelRoutine() {
			// The prewarm runs synchronously on the routine's first step. After that, a build pass
			// runs every 0.125 seconds.
			this.PrewarmLevel();
			while(true) {
				yield return Timing.WaitForSeconds(.125f);
				this.TryToBuildLevel();
				ready = true;
			}
		}

		public void OnFrogRecover() {
			Goals.instance.Consume(DBKey.GOAL_FJ_SWIM_20_TIMES, 1);
			// Swim advice appears only when the score is above zero and no reward is present, with
			// about 70% chance.
			if(FJGameModel.instance._currentScore > 0 && ! FJGameModel.instance._isRewardThere && UnityEngine.Random.value > 0.3f) {
				string key = FJGameModel.instance.GetNumberedKey("swim");
				ConsumeAdvice(key);
			}

			// The model handles the recovery first, and its first-swim result is passed to the
			// view.
			bool firstSwim = FJGameModel.instance.OnFrogRecover();
			FJGameView.instance.OnFrogRecover(firstSwim);
		}

		public void OnEatFly(FlyBehavior fly) {
			Goals.instance.Consume(DBKey.GOAL_FJ_EAT_3_BUGS, 1);
			fly.BeEaten();
			// The multiplier is read once and passed to both model and view, so the awarded points
			// and the displayed points match.
			int multiplier = FJGameModel.instance.GetCurrentMultiplier();
			FJGameModel.instance.OnEatFly(fly, multiplier);
			FJGameView.instance.OnUpdatePoints(multiplier, "fly");
			if(! FJGameModel.instance._isRewardThere && UnityEngine.Random.value < 0.25f) {
				ConsumeAdvice(FJGameModel.instance.GetNumberedKey("flyEat"));
			}
		}

		public void OnLandedOnPlatform(PlatformBehavior beh) {
			if(beh._isStatic) {
				return;
			}
			ConsumeAdvice("landing");
			beh.OnFrogLanded();
			// Only sinking platforms reset the frog's layer, to -49.
			if(beh.gameObject.GetComponent<SinkingPlatformBehavior>() != null) {
				FJGameView.instance.ResetFrogLayer(-49);
			}
			// Parenting the frog to the platform's "Platform" child makes the frog move with it.
			FJVO.instance._frog.transform.SetParent(beh.transform.Find("Platform"));
			// Points are given only when IsNewPlatform is true for this platform.
			if(FJGameModel.instance.IsNewPlatform(beh)) {
				int multiplier = FJGameModel.instance.GetCurrentMultiplier();
				FJGameModel.instance.OnLandedOnPlatform(multiplier, beh.transform.name);
				FJGameView.instance.OnUpdatePoints(multiplier, "platform");
				// Once in a while, display a tip after the first few points
				int triggerPoint = FJGameModel.instance._currentMissionIndex + 3;
				if(! FJGameModel.instance._showingAdvice && ! FJGameModel.instance._isRewardThere && FJGameModel.instance._currentScore > triggerPoint && UnityEngine.Random.value < 0.02f) {
					ConsumeAdvice(FJGameModel.instance.GetNumberedKey("pointGet"));
				}
			}
		}

		public void PlatformSank(SinkingPlatformBehavior beh) {
			FJGameView.instance.OnPlatformSank(beh);
		}

		public void OnBuiltObj(GameObject g) {
			FJGameModel.instance._builtObjects.Add(g);
		}

		public void OnStartDrag() {
			InstructionsManager.instance.StopInstructions();
		}

		public void OnPercentCloseToReward(float percentClose) {
			// When the model reports reaching the boss, "firstBoss" is tried first. If it is not
			// shown, highPressure advice follows with about 75% chance. Otherwise, above 0.9 any
			// advice is hidden.
			if(FJGameModel.instance.ConsumeReachedBoss(percentClose)) {
				// put advice for the boss here.
				if(ConsumeAdvice("firstBoss")) {
					return;
				}
				if(UnityEngine.Random.value > 0.25f) {
					ConsumeAdvice(FJGameModel.instance.GetNumberedKey("highPressure"));
				}
			}
			else if(percentClose > 0.9f) {
				HideAdvice();
			}
		}

		public void OnGirlfrogAnimation(string animName) {
			FJGameModel.instance.OnGirlFrogAnimation(animName);
		}

		public void FrogJumped(Vector2 jump) {
			Goals.instance.Consume(DBKey.GOAL_FJ_HOP_100_TIMES, 1);
			Goals.instance.Consume(DBKey.GOAL_FJ_HOP_200_TIMES, 1);
			// Advice is hidden before the model and view process the jump. Instruction coroutines
			// are killed afterwards.
			HideAdvice();
			FJGameModel.instance.FrogJumped(jump);
			FJGameView.instance.FrogJumped(jump);
			Timing.KillCoroutines(_instructionsTag);
		}

		private void OnEveryFrame() {
			if(! ready) {
				return;
			}
			FJGameModel.instance.UpdateModel();
			FJGameView.instance.UpdateViews();
		}

		public void OnStartStorm() {
			FJGameView.instance.SetAmbianceVolume(0.5f);
			if(FJGameModel.instance._currentMission._windy && UnityEngine.Random.value > 0.25f) {
				ConsumeAdvice(FJGameModel.instance.GetNumberedKey("wind"));
			}

		}

		public void OnStopStorm() {
			FJGameView.instance.SetAmbianceVolume(1f);
		}

		public void OnFinishMission(bool won) {
			// This coroutine is started without a tag, so killing _tag does not stop it.
			Timing.RunCoroutine(this.OnFinishMissionRoutine(won));
		}

		IEnumerator<float> OnFinishMissionRoutine(bool won) {
			HideAdvice(true);
			FJGameModel.instance.OnFinishedLevel(won);
			FJGameView.instance.OnFinishMission(won);
			yield return Timing.WaitForSeconds(1.5f);
			if(won) {
				int level = FJGameModel.instance._currentMissionIndex;
				FJMission mission = FJGameModel.instance._currentMission;
				// Each win records at most one goal, and the checks run in this order. Level 12
				// therefore gets NEW_HOUSE rather than CROC_BOSS. With 15 missions, level 13
				// matches the last-level check before the check for 9 and above.
				if(level == 12) {
					Goals.instance.Consume(DBKey.GOAL_FJ_NEW_HOUSE, 1);
				}
				else if(level == 0) {
					Goals.instance.Consume(DBKey.GOAL_FJ_FIRST_LEVEL_FINISH, 1);
				}
				else if(level == FJVO.instance._missions.Length - 2) {
					Goals.instance.Consume(DBKey.GOAL_FJ_LAST_LEVEL_FINISH, 1);
				}
				else if(level >= 9) {
					Goals.instance.Consume(DBKey.GOAL_FJ_CROC_BOSS, 1);
				}
				yield return Timing.WaitUntilDone(WaitForAchievement(), _tag);
			}

			// High scores are shown only after a win with a best score above 10. Every other
			// result waits one second instead.
			if(won && FJGameModel.instance.HasBestScore() && FJGameModel.instance._bestScore > 10) {
				yield return Timing.WaitUntilDone(ShowHighScores(FJGameModel.instance._bestScore, LivingRoomGame.FROGJUMP), _tag);
				GoToNextLevel(won);
			}
			else {
				yield return Timing.WaitForSeconds(1);
				GoToNextLevel(won);
			}
		}

		public void GoToNextLevel(bool won) {
			// The remaining demo time is saved before the scene change.
			SetRemainingDemoTime();
			App.instance.ChangeScene(FJGameModel.instance.GetNextLevelParams(won ? MissionResult.WIN : MissionResult.LOSE));
		}

		/// <summary>
		/// These explicit IControllable properties forward to the inherited fields.
		/// </summary>
		RoutineManager IControllable._routines {
			get {
				return _routines;
			}
			set {
				_routines = value;
			}
		}

		ModalCallback IControllable._highScoreCallback {
			get {
				return _highScoreCallback;
			}
			set {
				_highScoreCallback = value;
			}
		}

		ModalCallback IControllable._pauseMenuCallback {
			get {
				return _pauseMenuCallback;
			}
			set {
				_pauseMenuCallback = value;
			}
		}
	}
}
