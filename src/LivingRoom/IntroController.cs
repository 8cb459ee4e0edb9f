/*
 * Runs the first-time room setup in which the player confirms a language, picks a wall color, a
 * furniture style and a weather, and then saves the result. Begin initializes the model and view
 * and, for the "firstTimePlaying" intention, starts the view's animator. Most Fire methods pause
 * that animator to show a panel. Blocking panels start WaitForSelectionRoutine, which polls each
 * frame until OnHitButton calls Done with the same condition string, then hides the panels and
 * restarts the animator. Every coroutine runs under _tag, and ExitRoutine stores the chosen
 * decoration set in the room stack, saves it and switches module.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;

namespace LivingRoom {
	public class IntroController : RoomModule<IntroController> {
		private string _tag;

		public override void Begin(RoomStateEvent e, bool debug) {
			_tag = Routines.GetTag(this, "intcon");
			base.Begin(e, debug);
			IntroModel.instance.Init(e);
			IntroView.instance.Init();
			string intention = (string)e._parms["intention"];
			// Any other intention initializes the model and view but does not start the animator
			// here.
			if (intention == "firstTimePlaying") {
				IntroView.instance.PlayAnimator();
			} else {
			}
		}

		public void OnCartEnterCatbox() {
			SoundLibrary.instance.PlaySound("InsertGood");
		}

		/// <summary>
		/// The "color_", "furniture_" and "weather_" branches use Contains, so any name with that
		/// substring counts as a choice. The full name goes to the model, which keeps only the
		/// piece after the first underscore.
		/// </summary>
		public void OnHitButton(string name) {
			print("Hit button: "+name);
			if (name == "nextLanguage") {
				SoundLibrary.instance.PlaySound(new SoundParams("UIButton", 0.1f, 0.25f));
				Translation.instance.NextLanguage();
			} else if(name == "languageOK") {
				Done("languageSelect");
				SoundLibrary.instance.PlaySound(new SoundParams("pickBell", 0.2f, 0.5f));
				// The title is refreshed after the language is confirmed, so it shows in the
				// language picked with "nextLanguage".
				IntroView.instance.UpdateTitleTextForLanguage();
			} else if (name == "epilogueOK") {
				Done("epilogueOK");
				IntroView.instance.FlashRoomBG("couch");
			} else if (name == "prologueOK") {
				Done("prologueOK");
				SoundLibrary.instance.PlaySound(new SoundParams("pickBell", 0.2f, 0.4f));
				IntroView.instance.FlashRoomBG("intro_prologue");
			} else if(name == "exitOK") {
				// Unlike the other OK buttons this does not call Done; it starts the
				// save-and-leave sequence.
				Timing.RunCoroutine(ExitRoutine(), _tag);
			}else if (name.Contains("color_")) {
				SoundLibrary.instance.PlaySound(new SoundParams("choiceGong", 0.2f, 0.7f));
				IntroModel.instance.AssignWallColor(name);
				// The choice is applied to the room at once, so the player sees a preview and can
				// pick again before pressing the OK button.
				WorldDecorator.instance.ApplyWalls(IntroModel.instance._userSet);
				IntroView.instance.FlashRoomBG("intro_walls");
				IntroView.instance.OnChoseWallColor();
			} else if (name == "wallsOK") {
				SoundLibrary.instance.PlaySound(new SoundParams("pickBell", 0.2f, 0.3f));
				IntroView.instance.ShowWallColorAnswer();
				// The wait starts here rather than in FireFirstQuestion, so the animator resumes
				// only after the answer panel shown here is dismissed through
				// Done("showWallAnswer").
				Timing.RunCoroutine(WaitForSelectionRoutine("showWallAnswer"), _tag);
			} else if (name.Contains("furniture_")) {
				SoundLibrary.instance.PlaySound(new SoundParams("choiceGong", 0.2f, 0.7f));
				IntroModel.instance.AssignFurnitureStyle(name);
				// ApplyFurniture only appends to the room stack's lists, so the room is cleaned
				// first to keep repeated furniture choices from piling up before the models are
				// rebuilt.
				RoomStackVO.instance.CleanRoomExceptForRootItems();
				WorldDecorator.instance.ApplyFurniture(IntroModel.instance._userSet);
				ModuleController.instance.CreateFurnitureFromRoomStack();
				IntroView.instance.FlashRoomBG("intro_furniture");
				IntroView.instance.OnChoseFurniture();
			} else if (name == "furnitureOK") {
				SoundLibrary.instance.PlaySound(new SoundParams("pickBell", 0.2f, 0.2f));
				IntroView.instance.ShowFurnitureAnswer();
				Timing.RunCoroutine(WaitForSelectionRoutine("showFurnitureAnswer"), _tag);
			} else if (name.Contains("weather_")) {
				SoundLibrary.instance.PlaySound(new SoundParams("choiceGong", 0.2f, 0.7f));
				IntroModel.instance.AssignWeatherStyle(name);
				WorldDecorator.instance.ApplyWeather(IntroModel.instance._userSet);
				IntroView.instance.FlashRoomBG("intro_weather");
				IntroView.instance.OnChoseWeather();
			} else if (name == "weatherOK") {
				SoundLibrary.instance.PlaySound(new SoundParams("pickBell", 0.2f, 0.1f));
				IntroView.instance.ShowWeatherAnswer();
				Timing.RunCoroutine(WaitForSelectionRoutine("showWeatherAnswer"), _tag);
			} else {
				Debug.LogError("Didn't know how to handle button: "+name);
			}
		}
		public void FireExitButton() {
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowExitButton();
			Timing.RunCoroutine(WaitForSelectionRoutine("exitOK"), _tag);
		}

		public void CartFlip(float power) {
			SoundLibrary.instance.PlaySound(new SoundParams("cartFlipLight", 0.1f, power));
		}
		public void LightBeamAppear() {
			SoundLibrary.instance.PlaySound("GameStart");
		}

		/// <summary>
		/// IncrementFlashDelayTime runs before the skip check, so the view's delay advances for
		/// every step, shown or skipped.
		/// </summary>
		public void FireLanguageSelect() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipLanguageSelect) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowLanguageSelect();
			Timing.RunCoroutine(WaitForSelectionRoutine("languageSelect"), _tag);
		}
		public void FireIntroMusic() {
			IntroView.instance.FadeRush();
			MusicBehavior_LivingRoom music = ModuleController.instance.GetMusicBehavior();
			music.OnSeeIntroTitle();
		}

		public void FirePrologue() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipPrologue) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowPrologueText();
			Timing.RunCoroutine(WaitForSelectionRoutine("prologueOK"), _tag);
		}


		/// <summary>
		/// No wait is started for the question panels; the matching OK button starts it after the
		/// answer is shown.
		/// </summary>
		public void FireFirstQuestion() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipWallColor) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowWallColorQuestion();
		}

		public void FireSecondQuestion() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipFurniture) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowFurnitureQuestion();
		}

		public void FireThirdQuestion() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipWeather) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowWeatherQuestion();
		}

		public void FireEpilogue() {
			IntroView.instance.IncrementFlashDelayTime();
			if (IntroModel.instance._skipEpilogue) {
				return;
			}
			IntroView.instance.StopAnimator();
			IntroView.instance.ShowEpilogueText();
			Timing.RunCoroutine(WaitForSelectionRoutine("epilogueOK"), _tag);
		}

		/// <summary>
		/// The order matters: wait for the view's exit animation, store _userSet as the room's
		/// world settings, save, mark the tutorial step, then switch to the event the model marked
		/// "comingFromIntro".
		/// </summary>
		public IEnumerator<float> ExitRoutine() {
			IntroView.instance.StopAnimator();
			// delay for animation
			yield return Timing.WaitUntilDone(IntroView.instance.ExitRoutine(), _tag);
			// ok save room
			RoomStackVO.instance._roomStack._worldSettings = IntroModel.instance._userSet;
			RoomStackVO.instance.SaveStack(DBKey.ROOM_STACK);
			// mark as done
			TutorialTracker.instance.CompletedStep(AppTutorialStep.ROOM_SETUP);
			// finish
			ModuleController.instance.ChangeModule(IntroModel.instance._visitorRecoverEvent);
		}

		/// <summary>
		/// In MEC, yielding float.NegativeInfinity waits one frame, so WaitingFor is checked every
		/// frame. Every caller here keeps the default, so all panels are hidden and the animator
		/// resumes 0.5 s later.
		/// </summary>
		IEnumerator<float> WaitForSelectionRoutine(string waitCondition, bool resumeAnimationAfter = true) {
			print("Started waiting for:"+waitCondition);
			StartWaitingFor(waitCondition);
			while (WaitingFor(waitCondition)) {
				yield return float.NegativeInfinity;
			}
			if (resumeAnimationAfter) {
				IntroView.instance.HideEverything();
				yield return Timing.WaitForSeconds(0.5f);
				IntroView.instance.PlayAnimator();
			}
		}
	}
}
