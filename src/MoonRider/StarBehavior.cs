/*
 * Runs one collectible star. While free, it waits for the moon to come within reach, then follows
 * it in a trailing line; it can also merge into another star, be upgraded, or drift off and die
 * with the moon. UpdateState must be called with the moon's position each update, after Init has
 * set the renderer and moon. Coroutines under _tag handle blinking and tints, and the one under
 * _randomizeTag varies follow speed once collected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;


namespace MoonRider {
	public class StarBehavior : KTBehavior {
		public StarState _state;
		private SpriteRenderer _renderer;

		private Transform _moon;
		private float _moonRadius;

		public float _lerpAmount;
		private float _lerpDegredation = 0.9f;
		public float _targetMoonOffset;
		public Transform _lerpTarget;

		private Vector3 _previousAngle;

		private float _moonYOffset;

		private float _verticalOffset;

		private Vector3 _finalPositionOnMoonDeath;

		[HideInInspector]
		public int _idNum;

		private float _fantasyLevel;

		private string _tag;

		public MinMax _blinkTime = new MinMax(0.5f, 2f);
		public MinMax _fadeToRange = new MinMax(0, 0.25f);

		public float _blinkDuration = 0.5f;
		public Color _targetColor;

		private string _randomizeTag;

		private float _lerpOffset;

		public float _upgradeTweenTime = 0.5f;

		private float _percentOfSpeedReduce = 0.25f;

		/// <summary>
		/// Repeated states are ignored, so the COLLECTED reward happens once per transition; the
		/// object is renamed after its state.
		/// </summary>
		private void ChangeState(StarState s) {
			if (_state == s) {
				return;
			}

			_state = s;
			this.name = _state.ToString();

			if (s == StarState.COLLECTED) {
				MoonCrossfade.instance.AddPower(1);
				MRGameController.instance.AddImmersion();
			}
		}

		public void SetFantasyLevel(float level) {
			_fantasyLevel = level;
		}

		private IEnumerator<float> FantasyRoutine() {
			while (true) {
				// Higher fantasy shortens the wait: level 0 waits 5 s, level 0.8 waits 1 s. Purity
				// is fantasy times a random 0 to 2, clamped, so at level 0 the tint stays white.
				float iterationTime = 5f * (1f - _fantasyLevel);
				yield return Timing.WaitForSeconds(iterationTime);

				Color target = ColorUtils.Random(0.3f, 1f);
				float colorPurity = Mathf.Clamp01(_fantasyLevel * Random.Range(0f, 2));

				target = Color.Lerp(Color.white, target, colorPurity);

				_targetColor = new Color(target.r, target.g, target.b, _targetColor.a);

				yield return Timing.WaitForSeconds(_fantasyLevel * 2.5f);
				_targetColor = new Color(1f, 1f, 1f, _targetColor.a);
			}
		}

		public int _starValue;
		private Vector3 _originalScale;

		public void Init(StarState start, Sprite starSprite, int value) {
			_randomizeTag = Routines.GetTag(this, "starbeh");
			_tag = Routines.GetTag(this, "starbeh2");
			_targetColor = Color.white;
			_idNum = Random.Range(0, 1000000);

			// Gives a random value from 0.25 to 1: 0.25 + 0.75 × Random.value.
			_percentOfSpeedReduce = _percentOfSpeedReduce + (1f - _percentOfSpeedReduce) * Random.value;

			ChangeState(start);
			_originalScale = transform.localScale;

			_moon = MRVO.instance._moon.transform;
			// The follow line is laid out against 60% of the first moon sprite's vertical
			// half-height.
			_moonRadius = _moon.GetComponent<MoonCrossfade>()._moonSprites[0].GetComponent<SpriteRenderer>().bounds.extents.y * 0.6f;

			_renderer = GetComponent<SpriteRenderer>();
			_renderer.sprite = starSprite;

			_starValue = value;

			Timing.RunCoroutine(Blink(), _tag);
			Timing.RunCoroutine(FantasyRoutine(), _tag);
		}

		public IEnumerator<float> Blink() {
			// A random first delay, up to the longest blink gap, keeps stars from blinking in
			// step.
			yield return Timing.WaitForSeconds(Random.Range(0f, _blinkTime._max));

			while (true) {
				_targetColor.a = _fadeToRange.GetRandom();

				yield return Timing.WaitForSeconds(_blinkDuration);

				_targetColor.a = 1;

				GlowAnimation g = GlowFactory.instance.AddGlow("none");
				g.transform.SetParent(this.transform);
				g.transform.localPosition = Vector3.zero;

				yield return Timing.WaitForSeconds(_blinkTime.GetRandom());
			}
		}

		private float _lerpMult = 1f;

		public void CombineWithOtherStar(Transform newTarget, float timeBeforeDeath, float lerpMult) {
			_lerpTarget = newTarget;
			_lerpAmount *= lerpMult;

			this.ChangeState(StarState.COMBINING_THEN_DEATH);

			// Unity treats a destroyed object as null, so self-destruction starts only while the
			// star still exists.
			if (this != null) {
				Timing.RunCoroutine(SelfDestruct(timeBeforeDeath), _tag);
			}
		}

		private void BringInNewStar(Sprite s) {
			_renderer.sprite = s;
			transform.DOScale(_originalScale, _upgradeTweenTime).SetEase(Ease.OutBack).SetId(_tag);
		}

		public void UpgradeStar(Sprite s, int newValue, float timeBeforeStart) {
			if (this == null || transform == null) {
				return;
			}

			if (newValue == _starValue) {
				return;
			}
			_starValue = newValue;


			// Shrinks to zero after the delay, then swaps the sprite and grows back to the
			// original scale; an unchanged value skips both.
			transform.DOScale(Vector3.zero, _upgradeTweenTime).SetEase(Ease.InBack).SetDelay(timeBeforeStart).OnComplete(() => BringInNewStar(s)).SetId(_tag);
		}

		private IEnumerator<float> SelfDestruct(float timeBeforeDeath) {
			Routines.Kill(_randomizeTag);

			// Half the time waits and the other half fades: 6 gives 3 s still, then a 3 s fade,
			// then destruction.
			float t = timeBeforeDeath / 2f;
			yield return Timing.WaitForSeconds(t);
			_renderer.material.DOFade(0, t).SetId(_tag);

			yield return Timing.WaitForSeconds(t);

			Destroy(this.gameObject);
		}

		private float sqrDistToBeAttracted = 0.01f;
		[HideInInspector]
		public float _lastSqrDistFromMoon;

		private float xDistBetweenStars = 0.03f;

		public void DetermineOffset(int count) {
			// Each extra star sits 0.03 further right and follows more slowly: count 0 gives
			// offset -radius and lerp 0.1, count 3 gives 0.09 - radius and 0.0729.
			_targetMoonOffset = xDistBetweenStars * count - _moonRadius;
			_lerpAmount = 0.1f * Mathf.Pow(_lerpDegredation, (float)count);
		}

		private MinMax _lerpMultRange = new MinMax(0.1f, 1);

		private MinMax _moonYOffsetRange = new MinMax(-0.035f, 0.035f);
		private MinMax _lerpTimeChange = new MinMax(5, 10);

		public IEnumerator<float> RandomizeLerp() {
			while (true) {
				// Every 5 to 10 s a collected star picks a new speed multiplier and a small
				// vertical offset, so followers do not move in lockstep.
				_lerpMult = _lerpMultRange.GetRandom();
				_moonYOffset = _moonYOffsetRange.GetRandom();
				yield return Timing.WaitForSeconds(_lerpTimeChange.GetRandom());
			}
		}

		public void OnMoonDeath() {
			// Sets the state directly, not through ChangeState, so no rename happens. The drift
			// target is a random x across the view and a y in its upper half, reached even after
			// the moon dies because that lerp runs before the moon-state check.
			_state = StarState.DIED_WITH_MOON;

			Bounds b = CameraUtils.OrthographicBounds(MRVO.instance._mainCamera);
			_finalPositionOnMoonDeath = new Vector3(Random.Range(b.min.x, b.max.x), Random.Range(b.max.y - b.extents.y, b.max.y), this.transform.position.z);

			Timing.RunCoroutine(SelfDestruct(6), _tag);
		}

		public void UpdateState(Vector3 moonPos) {
			// Fantasy Colors
			Color temp = Color.Lerp(_renderer.color, _targetColor, 0.05f);
			_renderer.color = temp;

			if (_state == StarState.DIED_WITH_MOON) {
				this.transform.position = Vector3.Lerp(this.transform.position, _finalPositionOnMoonDeath, 0.05f);
			}

			if (MRGameModel.instance._currMoonState != MoonState.ALIVE) {
				return;
			}

			if (_state == StarState.COLLECTED) {
				float tempLerp = _lerpAmount * _lerpMult;

				Vector3 angle = MRGameModel.instance._moonTravelAngle;

				// The target trails the moon opposite its travel direction, shifted by this star's
				// line offset and random height.
				Vector3 targetOffset = angle * -0.075f;
				targetOffset.x += _targetMoonOffset;
				moonPos.y += _moonYOffset;

				Vector3 targetPos = moonPos + targetOffset;
				this.transform.position = Vector3.Lerp(this.transform.position, targetPos, tempLerp);

			}
			else if (_state == StarState.COMBINING_THEN_DEATH && _lerpTarget != null) {
				this.transform.position = Vector3.Lerp(this.transform.position, _lerpTarget.transform.position, _lerpAmount);
			}
			else if (_state != StarState.DIED_WITH_MOON && _state != StarState.COMBINING_THEN_DEATH) {
				_lastSqrDistFromMoon = Mathf.Abs(Vector3.SqrMagnitude(this.transform.position - moonPos));

				// Capture happens within a squared distance of 0.01, a distance of 0.1; the
				// previous randomize routine is killed first so only one runs.
				if (_lastSqrDistFromMoon < sqrDistToBeAttracted) {
					ChangeState(StarState.COLLECTED);
					Routines.Kill(_randomizeTag);
					Timing.RunCoroutine(RandomizeLerp(), _randomizeTag);
					MRGameController.instance.OnStarCollected(this);
				}
			}
		}

	}
}
