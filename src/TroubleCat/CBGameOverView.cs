/*
 * Shows the game-over art, the points text and the popup series. The popups report each finished
 * popup to CBGameOverController.PopupCallback, and ShowPopupAfterDelay runs the delay as a
 * coroutine under the view's tag.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace TroubleCat
{
	public class CBGameOverView : SingletonKTBehavior<CBGameOverView>
	{
		public UIPopupSeries _popups;
		private string _tag;
		public TextMeshProUGUI _pointsText;
		public GameObject _winObj;
		public GameObject _loseObj;
		public void Init()
		{
			this._tag = Routines.GetTag(this, "cvgov");
			this._popups.Init(SingletonKTBehavior<CBGameOverController>.instance.PopupCallback);
			// The translated label and the model's points are joined with no separator, so the
			// model must be initialised first.
			this._pointsText.text = SingletonMonoBehavior<Translation>.instance.Get("TC_ENDGAME_POINTS") + SingletonKTBehavior<CBGameOverModel>.instance._points; 
		}
		public void UpdateViews()
        {
			this._popups.UpdatePopups();
        }
		public void ShowPopupAfterDelay(string popupName, float delay)
        {
			// The name and delay are boxed into an object array. ShowPopupOverTime unboxes them by
			// position, and the delay must stay a float for its cast to succeed.
			Timing.RunCoroutine(this.ShowPopupOverTime(new object[] { popupName, delay}), this._tag);
        }
		private IEnumerator<float> ShowPopupOverTime(object[] parms)
        {
			yield return Timing.WaitForSeconds((float)parms[1]);
			this._popups.StartPopup((string)parms[0], true);
        }
		public void ShowWin()
		{
			this._winObj.SetActive(true);
		}
		public void ShowLose()
		{
			this._loseObj.SetActive(true);
		}
	}
}
