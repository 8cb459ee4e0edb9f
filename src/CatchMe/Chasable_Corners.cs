/*
 * Drives a chased dot that hops between screen corners, away from the player's finger. The dot
 * starts by tweening to the world origin. The first touch after a reset sends it to whichever of
 * NE or NW is farther from the finger. After that, touches are sampled at most once per check
 * interval, and only while no hop is in flight. When a touch comes near enough, the dot hops to
 * the farther of a corner pair picked by its current corner. _nextCorner is set when a hop starts
 * and becomes _currentCorner when the tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine.UI;

namespace CatchMe 
{
    public class Chasable_Corners : Chasable_Debug, Chasable
    {
		[HideInInspector]
		public bool _moving = false;

		[HideInInspector]
		public ChasableUtils _utils;

		[HideInInspector]
		public Vector3 _middle;

		[HideInInspector]
		public ScreenCorner _currentCorner;
		ScreenCorner _nextCorner;

		bool _reset = true;
		bool _check = true;
		[HideInInspector]
		public float _mult = 0.9f;

		float _minCheckTime = 0.25f;
		float _currCheckTime = 0.25f;

		public override void OnStartLevel()
		{
			// _utils is created before base.OnStartLevel, which finds _dot and then calls the
			// OnReset override below.
			_utils = new ChasableUtils();
			_utils.Init();
			_currCheckTime = _minCheckTime;
			_middle = Vector3.zero;
			
			base.OnStartLevel();
		}
		

		public virtual void Go(Vector3 pos)
		{
			print ("GO: " + pos);
			_moving = true;
			// _moving stays true for the 0.25 s tween, and Active_Update ignores input until
			// CompleteMovement clears it.
			_dot.DOMove(pos, 0.25f).SetEase(Ease.InOutCubic).OnComplete(CompleteMovement);
		}

		public virtual void CompleteMovement()
		{
			_moving = false;
			_currentCorner = _nextCorner;
		}

		void Go(ScreenCorner sc)
		{
			var worldPos = _utils.GetCorner(sc, _mult);
			Go(worldPos);
			_nextCorner = sc;
		}

		void GoToFartherFromFinger(ScreenCorner a, ScreenCorner b, Vector2 fingerPos)
		{
			var worldPosA = _utils.GetCorner(a, _mult);
			var worldPosB = _utils.GetCorner(b, _mult);
			var furthestCorner = _utils.GetFartherWorldPos(fingerPos, worldPosA, worldPosB);
			var curr = _currentCorner;
			// Exact Vector3 equality is used here, so this relies on GetFartherWorldPos returning
			// one of the two inputs unchanged.
			_nextCorner = (furthestCorner == worldPosA) ? a : b;
			print ("DECIDED TO GO FROM: " + curr + " to " + _currentCorner);
			Go(furthestCorner);
		}

		/// <summary>
		/// Replaces the base reset without calling it, so the dot tweens back to _middle instead of
		/// snapping to _resetPosition.
		/// </summary>
		public override void OnReset()
		{
			_reset = true;
			_check = true;
			_moving = false;
			_currCheckTime = _minCheckTime;
			// Cancels any pending throttle wait so that _check, set true above, cannot be flipped
			// by a coroutine started before the reset.
			base.StopCoroutine("ResetCheck");

			Go(_middle);
		}
		IEnumerator ResetCheck()
		{
			_check = false;
			yield return new WaitForSeconds(_currCheckTime);
			_check = true;
		}

		public override void Active_Update(Vector2 position)
		{
			Vector3 touchPoint;
			if (_reset)
			{
				touchPoint = CameraUtils.MouseClickToWorldPos(position);
				GoToFartherFromFinger(ScreenCorner.NE, ScreenCorner.NW, touchPoint);
				_reset = false;
				return;
			} 

			// Throttle: ResetCheck holds _check false for _currCheckTime (0.25 s) after each
			// sampled touch.
			if (!_check || _moving)
			{
				return;
			}

			base.StartCoroutine("ResetCheck");
			var cc = ScreenCorner.NE;
			touchPoint = CameraUtils.MouseClickToWorldPos(position);

			var distFromMiddle = Mathf.Abs(Vector3.SqrMagnitude(touchPoint - _middle));
			var distFromMe = Mathf.Abs(Vector3.SqrMagnitude(touchPoint - _dot.position));
			distFromMe *= 0.5f;

			// The squared distances are compared, with the distance to the dot halved. A touch at
			// 4 from the middle and 10 from the dot gives 4 < 5, so it is ignored.
			if (distFromMiddle < distFromMe)
			{
				return;
			}
			var rand = Random.value > 0.5f;
			var arePuttingToTop = rand;
			var a = ScreenCorner.NE;
			var b = ScreenCorner.SW;

			// The pair is NW/SE when the current corner is NE or SW, and NE/SW otherwise,
			// including the NW and SE branches.
			if (_currentCorner == ScreenCorner.NW)
			{
			}
			else if (_currentCorner == ScreenCorner.NE)
			{

				a = ScreenCorner.NW;
				b = ScreenCorner.SE;
			}
			else if (_currentCorner == ScreenCorner.SW)
			{
				a = ScreenCorner.NW;
				b = ScreenCorner.SE;
			}
			else if (_currentCorner == ScreenCorner.SE)
			{

			}

			print (a + "   " + b + "     Was choice");

			GoToFartherFromFinger(a, b, touchPoint);
		}

		public override void Inactive_Update()
		{
		}
    }
}
