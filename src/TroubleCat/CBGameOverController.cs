/*
 * Runs the TroubleCat game-over screen. Begin loads the result and score into CBGameOverModel,
 * shows the win or lose art, fades the overlay in from opaque, and starts per-frame popup updates.
 * It then queues the matching intro popup. The popup chain is driven through PopupCallback: intro,
 * then points, then the high-score routine, and finally a reload of the TroubleCat scene. All
 * routines share one tag built in Begin.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class CBGameOverController : KTController<CBGameOverController>, IControllable
	{
		/// <summary>
		/// These explicit interface members forward to the inherited members of the same names, so
		/// callers typed as IControllable read and write the same state.
		/// </summary>
		RoutineManager IControllable._routines { get => this._routines; set => this._routines = value; }
		ModalCallback IControllable._highScoreCallback { get => this._highScoreCallback; set => this._highScoreCallback = value; }
		ModalCallback IControllable._pauseMenuCallback { get => this._pauseMenuCallback; set => this._pauseMenuCallback = value; }
		private string _tag;
		public override void Begin(SceneChangeParams s)
		{
			base.Begin(s);
			this._tag = Routines.GetTag(this, "cbgoc");
			CameraDeviceModifier getDeviceModifier = GameObject.Find("Main Camera").GetComponent<CameraDeviceModifier>();
			getDeviceModifier.Init();
			// The model must be initialised before the view, because the view's Init reads the
			// model's points into its text.
			SingletonKTBehavior<CBGameOverModel>.instance.Init(s);
			SingletonKTBehavior<CBGameOverView>.instance.Init();
			string soundId = null;
			if (SingletonKTBehavior<CBGameOverModel>.instance._result == LevelResult.WON_GAME)
			{
				SingletonKTBehavior<CBGameOverView>.instance.ShowWin();
				soundId = "wonIntro";
			}
			else
			{
				SingletonKTBehavior<CBGameOverView>.instance.ShowLose();
				soundId = "loseIntro";
			}

			UIFader getOverlay = GameObject.Find("UIOverlay").GetComponent<UIFader>();
			getOverlay.Init();
			// The overlay is snapped to fully opaque and then tweened to transparent over FadeTo's
			// default one second. The fade-in needs this snap because UIFader.Init leaves the
			// overlay at alpha 0.
			getOverlay.FadeTo(1f, true);
			getOverlay.FadeTo(0f);
			// OnEveryFrame is driven by TimeUtils.DoUpdate under this controller's tag.
			Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), this._tag);
			// The intro popup appears two seconds after Begin. When it finishes, the view's popup
			// series calls PopupCallback.
			SingletonKTBehavior<CBGameOverView>.instance.ShowPopupAfterDelay(soundId, 2f);
		}
		public void OnEveryFrame()
        {
			SingletonKTBehavior<CBGameOverView>.instance.UpdateViews();
        }

		public IEnumerator<float> ShowHighScoreAndExit()
        {
			int points = SingletonKTBehavior<CBGameOverModel>.instance._points;
			// The method waits for the high-score routine, run under this controller's tag, to
			// finish before it changes scene.
			yield return Timing.WaitUntilDone(this.ShowHighScores(points, LivingRoomGame.TROUBLECAT), this._tag);
			SingletonMonoBehavior<App>.instance.ChangeScene(GameScene.TroubleCat);
		}

		/// <summary>
		/// Registered with the view's popups in CBGameOverView.Init. Either intro popup queues
		/// "points" one second later, and "points" starts the exit routine. Any other name does
		/// nothing, and the method returns true in every case.
		/// </summary>
		public bool PopupCallback(string popupJustFinished, int ndx)
		{
			if (popupJustFinished == "wonIntro" || popupJustFinished == "loseIntro")
			{
				SingletonKTBehavior<CBGameOverView>.instance.ShowPopupAfterDelay("points", 1f);
			}
			else if (popupJustFinished == "points")
			{
				Timing.RunCoroutine(this.ShowHighScoreAndExit(), this._tag);
			}
			return true;
		}
	}
}
