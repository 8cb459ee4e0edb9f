/*
 * Holds the inspector-set level lists and, in Init, appends the matching boss level to the end of
 * each list and flags it as a boss. Each call grows both arrays by one more boss entry.
 */
using UnityEngine;

namespace TroubleCat {
public class CBVO : SingletonKTBehavior<CBVO>
{
	public CatBattleLevel _debugLevel;
	public CatBattleLevel[] _levels;
	public CatBattleLevel[] _hardLevels;

	public CatBattleLevel _bossLevel;
	public CatBattleLevel _hardBossLevel;

	public Camera _mainCamera;

	public void Init()
	{
		System.Array.Resize(ref _levels, _levels.Length + 1);
		_levels[_levels.Length - 1] = _bossLevel;
		_levels[_levels.Length - 1]._isBossLevel = true;

		System.Array.Resize(ref _hardLevels, _hardLevels.Length + 1);
		_hardLevels[_hardLevels.Length - 1] = _hardBossLevel;
		_hardLevels[_hardLevels.Length - 1]._isBossLevel = true;
	}
}
}
