/*
 * Holds the game-over result and score read from the scene-change parameters; a missing result
 * defaults to WON_GAME and a missing score to "0".
 */
using UnityEngine;

namespace TroubleCat
{
	public class CBGameOverModel : SingletonKTBehavior<CBGameOverModel>
	{
		public int _points;
		public LevelResult _result;
		public bool _forceLevelResult;
		public void Init(SceneChangeParams scp)
		{
			this._result = EnumUtils.Parse<LevelResult>(scp.Find(DBKey.TC_GameResult, LevelResult.WON_GAME.ToString()));
			// int.Parse throws if the stored score string is not a whole number.
			this._points = int.Parse(scp.Find(DBKey.TC_GameScore, "0"));
		}
	}
}
