/*
 * Drives the woman character's animator, her cooking and washing loops, lifting an object into her
 * hands, and the flashing attack warning. Init caches scene objects, splits the 0.75 s lift into
 * halves (0.375 s up, 0.375 s down) and starts both loops silent. It then fades in a random mix.
 * Lifting runs under _presentTag. The telegraph routine runs under _attackTag, which ResetTriggers
 * kills, so every animation change also stops any warning in progress.
 */
using DG.Tweening;
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TroubleCat
{
	public class WomanManager : SingletonKTBehavior<WomanManager>
	{
		private Animator _animator;
		private Transform _holdingPositionTransform;
		private float _ambianceVolume = 0.2f;
		public Sprite[] _telegraphFrames;
		private int _telegraphFrameNdx;
		public int _numberOfFramesForTelegraph = 5;
		private float tweenTime = 0.75f;
		private float upPercent = 0.5f;
		private float upTime;
		private float downTime;
		private float punchPower = 0.005f;
		private SpriteRenderer _telegraphSprite;
		private PlayingSound _cookingSound;
		private PlayingSound _washingSound;
		private string _presentTag;
		private string _attackTag;
		public void Init()
		{
			this._attackTag = Routines.GetTag(this, "womanatk");
			this._presentTag = Routines.GetTag(this, "wompre");
			this.upTime = this.tweenTime * this.upPercent;
			this.downTime = this.tweenTime - this.upTime;
			this._telegraphSprite = GameObject.Find("WomanTelegraph").GetComponent<SpriteRenderer>();
			this._holdingPositionTransform = GameObject.Find("WomanHoldPos").transform;
			this._animator = this.transform.Find("wm_back1").GetComponent<Animator>();
			this._animator.SetTrigger("start");
			this._cookingSound = SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("cooking", 0f, 0.3f, -1));
			this._washingSound = SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("wash", 0f, 0.3f, -1));
			// Both loops are started and then set to volume 0 at once, so the RefreshAmbience call
			// below decides which ones become audible.
			this.SafeTween(this._cookingSound, 0f, 0f);
			this.SafeTween(this._washingSound, 0f, 0f);
			this.RefreshAmbience(true);

		}
        private void SafeTween(PlayingSound s, float vol, float time)
        {
			// Nothing is faded when the sound or its audio source is missing.
			if (s != null && s._source != null)
            {
				s.TweenVolume(vol, time);
            }
        }
		public void RefreshAmbience(bool isOn)
        {
			if (!isOn)
            {
				this.SafeTween(this._cookingSound, 0f, 0.5f);
				this.SafeTween(this._washingSound, 0f, 0.5f);
			}
            else
            {

                // Each roll passes about two times in three, and the rolls are independent. A loop
                // not picked keeps its current volume, and all three rolls can fail, leaving
                // silence.
                if (UnityEngine.Random.value > 0.33f)
                {
					this.SafeTween(this._washingSound, this._ambianceVolume, 0.5f);
                }
                if (UnityEngine.Random.value > 0.33f)
                {
					this.SafeTween(this._cookingSound, this._ambianceVolume, 0.5f);
				}
                if (UnityEngine.Random.value > 0.33f)
                {
					// A one-off cut sound on top; its handle is not kept, so the fades still reach the
					// washing loop.
					SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("wm_cut", 0.05f, this._ambianceVolume,3));
                }
			}
		}
        public void ResetTriggers()
        {
			// Killing the attack tag stops TelegraphAttackRoutine before it can hide its own
			// sprite, so the sprite is hidden here. Clearing the triggers stops a stale one from
			// firing after the next SetTrigger.
			Routines.Kill(this._attackTag);
			this._telegraphSprite.enabled = false;
			this._animator.ResetTrigger("turnBack");
			this._animator.ResetTrigger("turn");
			this._animator.ResetTrigger("haveEmotion");
		}

		public float PresentObject(Transform obj)
		{
			Routines.Kill(this._presentTag);
			Timing.RunCoroutine(PresentObjectRoutine(obj),this._presentTag);
			// The returned value is the lift time plus one and a half frames. With the defaults at
			// 60 fps this is 0.375 + 0.375 + 1.5 × ~0.0167 ≈ 0.775 s.
			return this.upTime + this.downTime + 1.5f * Time.deltaTime;
		}
		public IEnumerator<float> PresentObjectRoutine(Transform obj)
		{
			this.ResetTriggers();
			this.RefreshAmbience(false);
			obj.GetComponent<SpriteRenderer>().sortingOrder = -1;
			// Iterating a Transform visits only its direct children, so deeper descendants keep
			// their sorting order.
			foreach (Transform child in obj)
			{
				child.GetComponent<SpriteRenderer>().sortingOrder = -1;
			}
			this._animator.SetTrigger("holdUp");
			yield return Timing.WaitForSeconds(0.25f);
			// The object's world position is captured, the object is reparented to the hold point,
			// and its local position is recomputed, so it starts the lift from where it was on
			// screen.
			Vector3 worldSpace = obj.transform.TransformPoint(Vector3.zero);
			obj.transform.parent = this._holdingPositionTransform;
			Vector3 localSpace = obj.transform.parent.InverseTransformPoint(worldSpace);
			obj.transform.localPosition = localSpace;
			Vector3 startPos = obj.transform.localPosition;
			Vector3 finishPos = Vector3.zero;
			// The peak is halfway along x and 0.1 above the hold point. For example, a start of
			// (-2, -1) gives a peak of (-1, 0.1) before it drops to (0, 0).
			Vector3 peakPos = Vector3.Lerp(startPos, finishPos, this.upPercent);
			peakPos.y = finishPos.y + 0.1f;
			obj.transform.DOLocalMoveX(peakPos.x, this.upTime).SetEase(Ease.Linear).SetId(this._presentTag);
			obj.transform.DOLocalMoveY(peakPos.y, this.upTime).SetEase(Ease.OutCubic).SetId(this._presentTag);
			obj.transform.DOLocalMoveX(finishPos.x, this.downTime).SetEase(Ease.Linear).SetDelay(this.upTime).SetId(this._presentTag);
			obj.transform.DOLocalMoveY(finishPos.y, this.downTime).SetEase(Ease.InCubic).SetDelay(this.upTime).SetId(this._presentTag);
			// The small random punch starts only after the up and down moves, at the same moment
			// the routine fires putDown.
			obj.transform.DOPunchPosition(VectorUtils.GetRandomDirections(1f, 1f, 1f) * this.punchPower, this.downTime, 10, 1f).SetDelay(upTime + downTime).SetId(this._presentTag);
			yield return Timing.WaitForSeconds(upTime + downTime);
			this._animator.SetTrigger("putDown");

		}

		public void ShowAttack()
		{
			this.RefreshAmbience(false);
			this.ResetTriggers();
			this._animator.SetTrigger("turn");
		}
		public void StopAttack()
		{
			this.ResetTriggers();
			this.RefreshAmbience(true);
			this._animator.SetTrigger("turnBack");
		}

		public void ReactToCat(bool isAngry)
		{
			this.ResetTriggers();
			int angerLevel = SingletonKTBehavior<CBGameModel>.instance.GetWomanAngerLevel(isAngry);
			// The anger level is set before the trigger, so the emotion transition sees the new
			// value.
			this._animator.SetInteger("angerLevel", angerLevel);
			this._animator.SetTrigger("haveEmotion");
		}
		public void GetNextTelegraphNdx()
        {
			this._telegraphFrameNdx++;
            // The index wraps to 0 after the last frame.
            if (this._telegraphFrameNdx >= this._telegraphFrames.Length)
            {
				this._telegraphFrameNdx = 0;
            }
        }

		public void TelegraphAttack(float howLong)
        {
			// Running under _attackTag lets ResetTriggers cancel the warning.
			Timing.RunCoroutine(TelegraphAttackRoutine(howLong),this._attackTag);
        }

		public IEnumerator<float> TelegraphAttackRoutine(float howLong)
        {
			this._telegraphSprite.enabled = true;
			int timesTelegraphed = 0;
			// The loop always runs once and keeps repeating while the game is paused for the
			// tutorial.
			while (SingletonKTBehavior<CBGameModel>.instance._isPausedForTutorial || timesTelegraphed < 1)
			{
				// The index is reset to 0 and then advanced before each use, so a cycle starts on
				// frame 1. For example, with 3 frames and 5 steps the order is 1, 2, 0, 1, 2, and
				// a howLong of 1 s shows each for 0.2 s.
				this._telegraphFrameNdx = 0;
				timesTelegraphed++;
				float frameTime = howLong / this._numberOfFramesForTelegraph;
				for (int i = 0; i < this._numberOfFramesForTelegraph; i++)
				{
					this.GetNextTelegraphNdx();
					this._telegraphSprite.sprite = this._telegraphFrames[this._telegraphFrameNdx];
					yield return Timing.WaitForSeconds(frameTime);
				}
			}
			this._telegraphSprite.enabled = false;
		}
	}
}
