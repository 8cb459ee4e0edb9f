/*
 * Drives the TroubleCat start menu. Init prepares the model and view, and counts one play toward
 * the play-three-times goal on every call. The difficulty and tutorial toggles flip model flags
 * and refresh the view. Play runs StartGame, which counts the chosen difficulty's goal and waits
 * for CBAppController's achievement routine. It then lets the menu react, waits one second, and
 * hands both flags to CBGameController.Init.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class CBMenuController : SingletonKTBehavior<CBMenuController>
	{
		private string _tag;
		public void Init()
		{
			this._tag = Routines.GetTag(this, "cbmcon");
			SingletonKTBehavior<CBMenuModel>.instance.Init();
			SingletonKTBehavior<CBMenuView>.instance.Init();
			SingletonKTBehavior<CBMenuView>.instance.UpdateDifficultyView(true);
			SingletonKTBehavior<CBMenuView>.instance.TurnTutorial();
			// Each Init call consumes one unit of this goal.
			SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_TC_PLAY_THREE_TIMES, 1);

}
		public void PushedHardButton()
        {
			// Passing false here (and true in Init) selects the non-initial form of the difficulty
			// view update.
			SingletonKTBehavior<CBMenuModel>.instance._isHardButtonOn = !SingletonKTBehavior<CBMenuModel>.instance._isHardButtonOn;
			SingletonKTBehavior<CBMenuView>.instance.UpdateDifficultyView(false);
        }
		public void OnClickTutorial()
		{
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("buttonPush"));
			SingletonKTBehavior<CBMenuModel>.instance._isTutorialOn = !SingletonKTBehavior<CBMenuModel>.instance._isTutorialOn;
			print("HIT: " + SingletonKTBehavior<CBMenuModel>.instance._isTutorialOn);
			SingletonKTBehavior<CBMenuView>.instance.TurnTutorial();
		}
		public void OnClickPlay()
        {
			// Each click starts its own StartGame routine under this controller's tag.
			Timing.RunCoroutine(this.StartGame(), this._tag);
		}
		public IEnumerator<float> StartGame()
        {
            if (SingletonKTBehavior<CBMenuModel>.instance._isHardButtonOn)
            {
				SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_TC_HARD_START, 1);
            }
            else
            {
				SingletonMonoBehavior<Goals>.instance.Consume(DBKey.GOAL_TC_EASY_START, 1);
			}

			// The menu does not react until CBAppController.WaitForAchievement has finished.
			yield return Timing.WaitUntilDone(SingletonKTBehavior<CBAppController>.instance.WaitForAchievement(), this._tag);
			SingletonKTBehavior<CBMenuView>.instance.OnHitPlay();
			yield return Timing.WaitForSeconds(1f);
			SingletonKTBehavior<CBAppController>.instance.OnHitPlay();
			// The game receives the flags as they stand at this moment, after the one-second wait.
			SingletonKTBehavior<CBGameController>.instance.Init(SingletonKTBehavior<CBMenuModel>.instance._isTutorialOn, 
				SingletonKTBehavior<CBMenuModel>.instance._isHardButtonOn);
		}
	}
}
