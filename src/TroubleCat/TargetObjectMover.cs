/*
 * Moves the target object along a track between two scene points according to its remaining HP.
 * When HP reaches zero, it tips the object over and hands its sprite to 2D physics so it falls.
 * Init must run first: it caches the track ends, the sprite's Rigidbody2D and the sprite's resting
 * offset, which ChangeSprite and Reset restore. Every tween is given this object's tag, so Reset
 * can stop them through Routines.Kill before snapping everything back. A boss variant shows a
 * separate PunchChildren object instead of the sprite.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class TargetObjectMover : KTBehavior
	{
		private Vector3 startPoint, endPoint;
		public float _leanTime = 2f;
		public float _moveTime = 1f;
		public float _amountToRotateBeforePlummeting = 45f;
		private string _tag;
		public float _torqueToAdd = 10f;
		private Rigidbody2D _spriteBody;
		public Vector2 _forceToAdd;
		public float _punchAngle;
		public PunchChildren _bossPuncher;
		public bool _isBoss;
		private Vector3 _startSpriteBodyOffset;
		private Transform _bossHidePoint;
		public void Init()
		{
			_tag = Routines.GetTag(this, "tarobjmo");
			this._bossHidePoint = GameObject.Find("BossHidePoint").transform;
			this.startPoint = GameObject.Find("TargetStartPoint").transform.localPosition;
			this.endPoint = GameObject.Find("TargetEndPoint").transform.localPosition;
			this._spriteBody = this.transform.Find("targetSprite").GetComponent<Rigidbody2D>();
			this._startSpriteBodyOffset = this._spriteBody.transform.localPosition;
			ShowSprite(false);

		}
		public void ShowSprite(bool state)
		{
			this._spriteBody.GetComponent<SpriteRenderer>().enabled = state;
		}

		public void MoveToCorrectYPositionForTable(Transform child)
		{
			Vector3 localSpace = Vector3.zero;
			Vector3 worldScaling = VectorUtils.GetBoundsScale(child);
			// Half the sprite's world height is divided by the scale VectorUtils.GetBoundsScale
			// reports, which turns it into local units. For example, extents 0.5 with scale 2
			// raises the child by 0.25, so the sprite's bottom sits on the table.
			localSpace.y =  child.GetComponent<SpriteRenderer>().bounds.extents.y / worldScaling.y;
			child.localPosition += localSpace;
		}

		public void ChangeSprite(Sprite newSprite)
		{
			this.ResetTargetTransform();
			this._spriteBody.GetComponent<SpriteRenderer>().sprite = newSprite;
			// The offset is restored before the lift is added, because
			// MoveToCorrectYPositionForTable adds to the position. Without the reset, the lift
			// would pile up on each sprite change.
			this._spriteBody.transform.localPosition = this._startSpriteBodyOffset;
			this.MoveToCorrectYPositionForTable(this._spriteBody.transform);
			this._spriteBody.transform.eulerAngles = Vector3.zero;
		}

		public void ChangeToBoss()
		{
			this._isBoss = true;
			this._spriteBody.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			this.ResetTargetTransform();
			this._spriteBody.transform.eulerAngles = Vector3.zero;
			this._bossPuncher.gameObject.SetActive(true);

		}
		public void Reset()
		{
			Routines.Kill(_tag);
			// The body goes back to kinematic with no velocity, which undoes PlummetToDeath so the
			// next target starts at rest.
			this._spriteBody.isKinematic = true;
			this._spriteBody.angularVelocity = 0f;
			this._spriteBody.velocity = Vector2.zero;
			this.transform.localPosition = startPoint;
			this._spriteBody.transform.localPosition = this._startSpriteBodyOffset;
			this._spriteBody.transform.eulerAngles = Vector3.zero;
		}

		private void ResetTargetTransform()
		{
			this._spriteBody.transform.eulerAngles = Vector3.zero;
			this.transform.eulerAngles = Vector3.zero;
		}

		public void ReceiveHPPercent(float hpPercent, bool immediately = false)
		{
			// Mathf.Lerp clamps to 0..1, so full HP maps to the start x and zero HP to the end x.
			// For example, end 2, start 6 and hp 0.25 give 2 + 0.25 × 4 = 3.
			float movePos = Mathf.Lerp(this.endPoint.x, this.startPoint.x, hpPercent);
			TweenCallback nextStep = null;
			if (hpPercent <= 0f)
			{
				// Only at zero or negative HP does the finished move chain into Lean and then
				// PlummetToDeath; otherwise the move has no completion step.
				nextStep = Lean;
			}
			if (this._isBoss)
			{
				this._bossPuncher.PunchAllObjects();
			}
			this.transform.DOLocalMoveX(movePos, _moveTime).SetEase(Ease.OutCubic).OnComplete(nextStep).SetId(this._tag);
			// The punch rotation has vibrato 10 and elasticity 1. It runs over the same time as
			// the move, so the wobble ends when the slide does.
			this.transform.DOPunchRotation(new Vector3(0f,0f,this._punchAngle), this._moveTime, 10, 1f).SetEase(Ease.OutQuad).SetId(this._tag);
		}

		public void MoveBossOutOfWay()
		{
			float moveTime = 0.5f;
			Transform bossTrans = this._bossPuncher.transform;
			bossTrans.DOMoveX(this._bossHidePoint.position.x, moveTime).SetEase(Ease.OutCubic).SetId(this._tag);
			// The return target is captured before the first tween moves the boss. Starting 1.5 s
			// in, after the 0.5 s exit plus a 1 s pause, the boss springs back to where it began.
			bossTrans.DOMoveX(bossTrans.position.x, this._moveTime).SetEase(Ease.OutBack).SetDelay(moveTime + 1f).SetId(this._tag);
		}
		public void Lean()
		{
			Vector3 angle = this.transform.eulerAngles;
			angle.z += this._amountToRotateBeforePlummeting;
			// The tilt is added to the current z angle, so the lean is relative to whatever
			// rotation the object has when Lean runs.
			this.transform.DORotate(angle,_leanTime).SetEase(Ease.InOutBack).OnComplete(this.PlummetToDeath).SetId(this._tag);
		}
		public void PlummetToDeath()
		{
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("item_jump",0.1f,0.5f));
			this._spriteBody.isKinematic = false;
			// _forceToAdd and _torqueToAdd are assigned directly as velocity and angular velocity,
			// not applied as forces.
			this._spriteBody.velocity = this._forceToAdd;
			this._spriteBody.angularVelocity = this._torqueToAdd;
		}
	}
}
