/*
 * Holds the menu's difficulty and tutorial flags; hard mode is switched off on every Init, and the
 * tutorial flag comes from DB.ConsumePref on the first-time-tutorial key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class CBMenuModel : SingletonKTBehavior<CBMenuModel>
	{
		public bool _isHardButtonOn;
		public bool _beatenGameBefore;
		public bool _isTutorialOn;
		public void Init()
		{
			this._beatenGameBefore = DB.GetPref(DBKey.TC_FinishedGameBefore, false);
			this._isHardButtonOn = false;
			this._isTutorialOn = DB.ConsumePref(DBKey.TC_FirstTimeTutorial);
		}
	}
}
