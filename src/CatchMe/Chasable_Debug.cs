/*
 * Base chased-dot behaviour: the dot follows the player's finger in screen-percent steps.
 * OnStartLevel locates the "Goal" child and its sprite, reads the camera bounds and remembers the
 * start position, then calls the virtual OnReset. Subclasses such as Chasable_Corners override
 * OnReset and Active_Update to change how the dot moves.
 */
using UnityEngine;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine.UI;

namespace CatchMe 
{
    public class Chasable_Debug : KTBehavior, Chasable
    {
		public float _speed = 1f;

		[HideInInspector]
		public Vector2 _playerPosition;
		[HideInInspector]
		public Vector2 _lastPlayerPosition;
		[HideInInspector]
		public Vector2 _playerDelta;
		[HideInInspector]
		public Vector2 _resetPosition;
		[HideInInspector]
		public Bounds _camBounds;

		[HideInInspector]
		public int _updates;

		float _maxSqrDist;
		bool _debug = false;

		[HideInInspector]
		public SpriteRenderer _renderer;
		[HideInInspector]
		public Transform _dot;

		[HideInInspector]
		public Camera _mainCamera;

        /// <summary>
        /// _spinRate is never read in the code shown.
        /// </summary>
        MinMax _spinRate = new MinMax(0f, 1f);
        bool _canWinLevel = true;

		public virtual void Log(object o)
		{
			if (!_debug)
			{
				return;
			}
			Debug.Log(gameObject.name + ": " + o.ToString());
		}

		public virtual void StartIdle()
		{
			this.Log("StartIdle");
		}

		public virtual void ResetIdle()
		{
			this.Log("ResetIdle");
		}

		public virtual void CleanUp()
		{
			this.Log("CleanUp");
			GameObject.Destroy(gameObject);
		}

		public virtual void SetCanWinLevel(bool state)
		{
			_canWinLevel = state;
		}

		public virtual bool CanWinLevel()
		{
			return _canWinLevel;
		}

		public virtual void OnStartLevel()
		{
			// Debug logging is switched per level by the CatchMe model singleton, so Log prints
			// nothing unless that flag is set.
			_debug = SingletonKTBehavior<CMModel>.instance._debugChasables;
			this.Log("OnStartLevel");
			// _dot must exist before OnReset runs, because both this OnReset and the overrides
			// move it.
			_dot = this.transform.Find("Goal");
			_renderer = _dot.Find("Sprite").GetComponent<SpriteRenderer>();
			_mainCamera = Camera.main;
			_camBounds = CameraUtils.OrthographicBounds(_mainCamera);
			_maxSqrDist = Mathf.Pow(_camBounds.extents.y, 2f);
			_resetPosition = _dot.position;
			OnReset();
		}



		public virtual Transform GetDot()
		{
			return _dot;
		}

		/// <summary>
		/// Clearing _updates makes the next two Active_Update calls rebuild the finger history
		/// before any movement happens.
		/// </summary>
		public virtual void OnReset()
		{
			this.Log("OnReset");
			_updates = 0;
			_dot.position = _resetPosition;
		}

		public void UpdatePlayerDelta(Vector2 position)
		{
			_updates++;
			var ts = CameraUtils.ToScreenPercent(position);
			_playerPosition = ts;
			// The delta is last minus current, so subtracting it in Active_Update moves the dot in
			// the same direction as the finger.
			_playerDelta = _lastPlayerPosition - _playerPosition;
			_lastPlayerPosition = _playerPosition;
		}

		public virtual void StartActive(Vector2 percent)
		{
			
		}


		public virtual void Active_Update(Vector2 position)
		{
			UpdatePlayerDelta(position);
			// On the first update after a reset, _lastPlayerPosition still holds an older
			// position, so that delta is skipped.
			if (_updates < 2)
			{
				return;
			}
			var move = (Vector3)(CameraUtils.FromScreenPercent(_camBounds, _playerDelta) * _speed);
			_dot.position -= move;
		}

		public virtual void OnPlayerWin()
		{
			this.Log("OnPlayerWin");

            // Both tweens loop forever (-1) in yoyo mode. They keep pulsing until they are killed
            // or the object is destroyed.
            _renderer.DOColor(Color.green, 0.175f).SetLoops(-1, LoopType.Yoyo);
            _renderer.transform.DOScale(6f, 0.25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic);
		}

		public virtual void Inactive_Update()
		{
		}
    }
}
