using UnityEngine;

namespace Fundoku
{
	/// <summary>
	/// The puzzle being played and its grid. A fresh IFundokuGame comes solved, so NewPuzzle keeps
	/// the answers and blanks the writable cells; the table is then read back from the latch
	/// points as chips are latched and picked up.
	/// </summary>
	public class SUModel : SingletonKTBehavior<SUModel>
	{
		public bool _forceSeed;				// Replay _mostRecentSeed instead of a random seed.
		public bool _selfSolvingPuzzles;	// Each new puzzle solves itself.
		public bool _showTutorial;
		[HideInInspector] public bool _waitingForHS;	// Set from the win until the next puzzle is made.
		public int _mostRecentSeed;
		[HideInInspector] public int _levelNdx;
		[HideInInspector] public SUGrid _currentGrid;
		[HideInInspector] public IFundokuGame _currentGame;
		[HideInInspector] public uint[] _solution;

		/// <summary>
		/// Five puzzles per difficulty, then the hardest from the eleventh on.
		/// </summary>
		public IFundokuGame NewPuzzle(int seed)
		{
			_mostRecentSeed = seed;
			FundokuSettings[] settings = FundokuFactory.GetAvailableSettings();
			_currentGame = FundokuFactory.GetNewGame(settings[Mathf.Min(_levelNdx / 5, settings.Length - 1)], _mostRecentSeed);
			FundokuCell[] table = _currentGame.GetTable();
			_solution = new uint[table.Length];
			for (int i = 0; i < table.Length; i++)
			{
				_solution[i] = table[i].Value;
				table[i].Value = 0;	// read-only cells ignore this
			}
			return _currentGame;
		}

		/// <summary>
		/// Writable cells take the value latched at their point, 0 where none is.
		/// </summary>
		public void ReadGrid()
		{
			FundokuCell[] table = _currentGame.GetTable();
			for (int i = 0; i < table.Length; i++)
			{
				int v = _currentGrid._latchPoints[i]._valueLatched;
				table[i].Value = v < 0 ? 0 : (uint)v;
			}
		}

		public void OnPickedUpChip(string chipTag)
		{
			ReadGrid();
		}

		public bool IsOutsideCamera(Grabbable g)
		{
			Bounds b = Camera.main.OrthographicBounds();
			Vector3 p = g.transform.position;
			return p.x < b.min.x || p.x > b.max.x || p.y < b.min.y || p.y > b.max.y;
		}
	}
}
