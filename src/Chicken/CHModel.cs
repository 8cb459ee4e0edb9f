/*
 * Holds the Chicken game's shared state: the phase, the list of player areas laid out in a UI
 * grid, and a shared egg counter capped at _max. Init must run first, because MakeNewPlayer
 * instantiates areas under _gridRT. Each player is identified by its _usedCode key, which
 * GetRandomKey keeps unique across areas.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

namespace Chicken
{
    public class CHModel : SingletonKTBehavior<CHModel>
    {
		[Header("Internal")]
		public GamePhase _phase = GamePhase.MENU;

		public GameObject _areaPrefab;

		[HideInInspector]
		public int _counter = 0;

		[HideInInspector]
		public RectTransform _gridRT;

		[HideInInspector]
		public GridLayoutGroup _uiGrid;

		[HideInInspector]
		public List<PlayerArea> _areas;

		[HideInInspector]
		public int _max = 10;

		public void Init()
		{
			_areas = new List<PlayerArea>();
			var grid = GameObject.Find("Grid");
			_uiGrid = grid.GetComponent<GridLayoutGroup>();
			_gridRT = _uiGrid.GetComponent<RectTransform>();
		}

		public bool CanRemovePlayer()
		{
			return _areas.Count > 0;
		}

		/// <summary>
		/// Returns the first area bound to the key, or null if none is.
		/// </summary>
		public PlayerArea FindPlayer(KeyCode uses) 
		{
			foreach (var p in _areas)
			{
				if (p._usedCode == uses)
				{
					return p;
				}
			}
			return null;
		}

		public void RemovePlayer(PlayerArea c)
		{
			// Drops the first entry whose key matches; the passed area's GameObject is not
			// destroyed here.
			for (var i = 0; i < _areas.Count; i++)
			{
				if (_areas[i]._usedCode == c._usedCode)
				{
					_areas.RemoveAt(i);
					return;
				}
			}
		}

		bool IsKeyUsed(KeyCode k)
		{
			foreach (var p in _areas)
			{
				if (p._usedCode == k)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Picks a random letter key that no area uses yet.
		/// </summary>
		public KeyCode GetRandomKey()
		{
			var kcAll = EnumUtils.GetValues<KeyCode>();

			// Keeps KeyCode values whose lower-cased name appears inside the alphabet string,
			// which admits single-letter names such as A.
			var kcOnlyLetters = kcAll.Where(x => "abcdefghijklmnopqrstuvwxyz".Contains(x.ToString().ToLower()));
			var kcCanUse = kcOnlyLetters.Where(x => !IsKeyUsed(x));

			var keyCodes = kcCanUse.ToArray();
			keyCodes = CollectionUtils.Shuffle(keyCodes);
			// When all letter keys are taken, the array is empty and this index throws.
			return keyCodes[0];
		}

		public void OnGameFinished()
		{
			_phase = GamePhase.FINISHED;
		}

		/// <summary>
		/// Throws if no areas exist.
		/// </summary>
		public PlayerArea GetNewestPlayer()
		{
			return _areas[_areas.Count - 1].transform.GetComponent<PlayerArea>();
		}

		public PlayerArea MakeNewPlayer(KeyCode code)
		{
			var area = GameObject.Instantiate(_areaPrefab, _gridRT).GetComponent<PlayerArea>();
			_areas.Add(area);
			// The area's index is its list position at creation, and egg consumption reports go to
			// the controller singleton.
			area.Init(_areas.Count - 1, SingletonKTBehavior<CHController>.instance.OnConsumedEgg);

			// The default KeyCode leaves the area's key unset. Because this runs after Init, the
			// key suffix only shows on the area's next OnUpdatedUI.
			if (code != default(KeyCode))
			{
				area._usedCode = code;
			}	
			return area;
		}

		public void OnPlayGame()
		{
			_phase = GamePhase.PLAY;
		}

		/// <summary>
		/// The shared cap: consumption counts up to _max (10 by default).
		/// </summary>
		public bool CanConsumeEgg()
		{
			return _counter < _max;
		}

		public void OnConsumedEgg(PlayerArea player)
		{
			_counter++;
		}
    }
}
