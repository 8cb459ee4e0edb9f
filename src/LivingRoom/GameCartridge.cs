/*
 * Drives one cartridge's visuals: its picture and materials, a reticle that sweeps across the mote
 * area, tick sounds driven by movement, a fading screen on demo carts, and glitchy countdown
 * shakes, plus a physics burst in Explode. Init must run before the other methods, because it
 * caches the components, materials and coroutine tags they use. Coroutines and tweens are grouped
 * by tag: reticle work, countdown and beeps, ticking, and a shared tag for demo fading, shakes,
 * glitches and the gloss tween. A Kill on one tag cancels that whole group without touching the
 * other groups.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace LivingRoom
{
	public class GameCartridge : KTBehavior
	{
		public Color _reticleMovingColor;

		public Color _reticleWrongColor;

		public Color _reticleCorrectColor;

		private string _tag;

		private string _countdownTag;

		private string _reticleTag;

		private string _tickingTag;

		[HideInInspector]
		public MeshRenderer _moteAreaRenderer;

		private Vector3 _fullReticleScale;

		private MeshRenderer _ren;

		public LivingRoomGame _game;

		public GameShelf _shelf;

		public OwnedCartridge _ownedCartridge;

		private Material _cartMaterial;

		private Material[] _modelMaterials;

		private Material _screenMaterial;

		private TMPro.TextMeshPro _screenText;

		private Transform _parent;

		private float _normalSmoothnessOnShader;

		private string _demoText;

		private string _textToShow;

		private Color[] _textColors;

		private Color[] _screenColors;

		private MeshRenderer _screenBG;

		private MeshRenderer _screenTextRen;

		private Ease[] _eases;

		private Vector3 _originalScale;

		private Color _originalCartColor;

		public MeshRenderer _reticle;

		private KTLocalize _demoLocalizer;

		/// <summary>
		/// Turns the cart 180 degrees about y, puts texture s on the picture mesh, and caches
		/// material instances so that colour, gloss and fade tweens affect only this cartridge. The
		/// reticle starts with zero x scale until a sweep grows it. The demo screen and text are
		/// shown only when the owned cartridge is a demo.
		/// </summary>
		public void Init(Texture2D s, Color tint, LivingRoomGame game, OwnedCartridge owned, int ndx)
		{
			_moteAreaRenderer = base.transform.Find("MoteArea").GetComponent<MeshRenderer>();
			_reticle = _moteAreaRenderer.transform.Find("reticle").GetComponent<MeshRenderer>();
			_fullReticleScale = _reticle.transform.localScale;
			_reticle.transform.localScale = new Vector3(0f, _fullReticleScale.y, _fullReticleScale.z);
			_cartMaterial = base.transform.Find("parent/cart").GetComponent<MeshRenderer>().material;
			_normalSmoothnessOnShader = _cartMaterial.GetFloat("_Glossiness");
			_reticleTag = Routines.GetTag(this, "garet");
			_countdownTag = Routines.GetTag(this, "gacaco");
			_tag = Routines.GetTag(this, "gamca");
			_demoText = SingletonMonoBehavior<Translation>.instance.Get("DEMO_CART_DEMO");
			_tickingTag = Routines.GetTag(this, "tick");
			_game = game;
			_ren = base.transform.Find("parent/cart_pic").GetComponent<MeshRenderer>();
			_ownedCartridge = owned;
			base.transform.eulerAngles = new Vector3(0f, 180f, 0f);
			_ren.material.mainTexture = s;
			_modelMaterials = new Material[2];
			_parent = base.transform.Find("parent");
			_modelMaterials[0] = _parent.Find("cart").GetComponent<MeshRenderer>().material;
			_modelMaterials[1] = _parent.Find("cart_back").GetComponent<MeshRenderer>().material;
			_screenBG = _parent.Find("DemoBox").GetComponent<MeshRenderer>();
			_screenMaterial = _screenBG.material;
			_screenText = _parent.Find("DemoText").GetComponent<TMPro.TextMeshPro>();
			_originalCartColor = _modelMaterials[0].color;
			_originalScale = _parent.localScale;
			_screenBG.enabled = owned._isDemo;
			_screenText.enabled = owned._isDemo;
			_screenMaterial.color = _originalCartColor;
			// _screenColors starts as a copy of this palette; because Color is a struct,
			// SetScreenColorAlpha changes only the screen copies, and the text colours stay fully
			// opaque.
			_textColors = new Color[5]
			{
				Color.red,
				_originalCartColor,
				Color.red,
				Color.white,
				Color.clear
			};
			_screenColors = new Color[_textColors.Length];
			for (int i = 0; i < _screenColors.Length; i++)
			{
				_screenColors[i] = _textColors[i];
			}
			_eases = new Ease[3]
			{
				Ease.OutCubic,
				Ease.InOutCubic,
				Ease.InCubic
			};
			// Screen colours stay at 0.75 alpha until PerformCountdown raises them to 1.
			SetScreenColorAlpha(0.75f);
			if (owned._game == LivingRoomGame.TROUBLECAT || owned._game == LivingRoomGame.DINOFINDER)
			{
				_screenText.color = Color.gray;
			}
			if (owned._isDemo)
			{
				_demoLocalizer = base.transform.Find("parent/DemoText").GetComponent<KTLocalize>();
				_demoLocalizer.UpdateText(true);
				// The fade loop waits ndx seconds before it starts, so carts on different shelves
				// pulse out of step.
				Timing.RunCoroutine(DemoShelfRoutine(ndx), _tag);
			}
		}

		/// <summary>
		/// Killing the reticle tag first stops any running sweep or flash, and its tweens, before a
		/// new sweep starts.
		/// </summary>
		public void StartReticleMovement(float speed, float scalePercent)
		{
			Routines.Kill(_reticleTag);
			Timing.RunCoroutine(ReticleMovementRoutine(speed, scalePercent), _reticleTag);
		}

		public void KillReticle()
		{
			Routines.Kill(_reticleTag);
			// Shrinks the reticle's width to zero over 0.25 s and hides it only after the tween
			// ends.
			_reticle.transform.DOScaleX(0f, 0.25f).SetEase(Ease.InBack).SetId(_reticleTag)
				.OnComplete(delegate
				{
					_reticle.enabled = false;
				});
		}

		public void OnReticleSelect(bool correct, int numHit, float totalTime)
		{
			Routines.Kill(_reticleTag);
			Timing.RunCoroutine(ReticleSelectRoutine(correct, numHit, totalTime), _reticleTag);
		}

		/// <summary>
		/// Flashes the reticle numHit times by toggling it numHit*2 times, each toggle lasting
		/// totalTime/(numHit*2) seconds; numHit 3 and totalTime 1.2 gives six 0.2 s toggles. With
		/// numHit 0 no toggles run, and the reticle is simply hidden.
		/// </summary>
		private IEnumerator<float> ReticleSelectRoutine(bool correct, int numHit, float totalTime)
		{
			Color color = (correct ? _reticleCorrectColor : _reticleWrongColor);
			_reticle.material.SetColor("_Color", color);
			float totalHits = numHit * 2;
			float timePerHit = totalTime / totalHits;
			for (int i = 0; i < totalHits; i++)
			{
				_reticle.enabled = !_reticle.enabled;
				yield return Timing.WaitForSeconds(timePerHit);
			}
			_reticle.enabled = false;
		}

		private IEnumerator<float> ReticleMovementRoutine(float speed, float scalePercent)
		{
			_reticle.material.SetColor("_Color", _reticleMovingColor);
			Bounds bounds = _moteAreaRenderer.bounds;
			// The bounds corners are moved into the mote area's local space, pushed outward by the
			// x extent, and flattened to y = z = 0, so the reticle travels only along the area's
			// local x axis.
			Vector3 midLeft = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
			Vector3 midRight = new Vector3(bounds.max.x, bounds.max.y, bounds.max.z);
			midLeft = _moteAreaRenderer.transform.InverseTransformPoint(midLeft);
			midRight = _moteAreaRenderer.transform.InverseTransformPoint(midRight);
			midLeft.x -= bounds.extents.x;
			midRight.x += bounds.extents.x;
			midLeft.y = 0f;
			midRight.y = 0f;
			midLeft.z = 0f;
			midRight.z = 0f;
			Vector3 first = midLeft;
			Vector3 second = midRight;
			float distFromFirst = Mathf.Abs(Vector3.SqrMagnitude(first - _reticle.transform.localPosition));
			float distFromSecond = Mathf.Abs(Vector3.SqrMagnitude(second - _reticle.transform.localPosition));
			// Swapping makes the first target the endpoint farther from where the reticle sits
			// now, so the first leg always crosses the area.
			if (distFromSecond > distFromFirst)
			{
				Vector3 temp = first;
				first = second;
				second = temp;
			}
			Vector3 scale = _fullReticleScale;
			// scalePercent 0 gives 15% of the full width and 1 gives 100%; 0.5 gives 57.5%.
			scale.x *= Mathf.Lerp(0.15f, 1f, scalePercent);
			_reticle.enabled = true;
			_reticle.transform.DOScale(scale, 0.5f).SetEase(Ease.OutBack).SetId(_reticleTag);
			// Each leg takes speed seconds, so a larger speed means a slower sweep. The loop ends
			// only when the reticle tag is killed.
			while (true)
			{
				_reticle.transform.DOLocalMove(first, speed).SetEase(Ease.InOutCubic).SetId(_reticleTag);
				yield return Timing.WaitForSeconds(speed);
				_reticle.transform.DOLocalMove(second, speed).SetEase(Ease.InOutCubic).SetId(_reticleTag);
				yield return Timing.WaitForSeconds(speed);
			}
		}

		/// <summary>
		/// POSITION_AIM ticks on cart movement, BLOW_MIC ticks on reticle movement and ANGLE_AIM
		/// ticks on cart rotation; any other type starts nothing. Repeated calls stack routines
		/// under the ticking tag, and StopTicking ends all of them.
		/// </summary>
		public void TickFor(ConsoleMinigameType t)
		{
			switch (t)
			{
			case ConsoleMinigameType.POSITION_AIM:
				Timing.RunCoroutine(PlayClicksForMovement(), _tickingTag);
				break;
			case ConsoleMinigameType.BLOW_MIC:
				Timing.RunCoroutine(PlayClicksForReticle(), _tickingTag);
				break;
			case ConsoleMinigameType.ANGLE_AIM:
				Timing.RunCoroutine(PlayClicksForRotation(), _tickingTag);
				break;
			}
		}

		/// <summary>
		/// Adds up the reticle's local x travel each frame and plays a tick once more than 0.2
		/// units have built up; the counter then resets to the full 0.2, and the overshoot is
		/// dropped.
		/// </summary>
		private IEnumerator<float> PlayClicksForReticle()
		{
			float prevX = _reticle.transform.localPosition.x;
			float distBetweenClicks = 0.2f;
			float distRemainingBeforeClick = distBetweenClicks;
			while (true)
			{
				float currX = _reticle.transform.localPosition.x;
				distRemainingBeforeClick -= Mathf.Abs(currX - prevX);
				if (distRemainingBeforeClick < 0f)
				{
					distRemainingBeforeClick = distBetweenClicks;
					SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("ItemFocusTick", 0.05f, 0.15f, 1));
				}
				prevX = currX;
				// Yielding negative infinity makes MEC resume the routine on the next frame.
				yield return float.NegativeInfinity;
			}
		}

		private IEnumerator<float> PlayClicksForMovement()
		{
			Vector3 prev = base.transform.localPosition;
			float distBetweenClicks = 0.06f;
			float distRemainingBeforeClick = distBetweenClicks;
			while (true)
			{
				Vector3 curr = base.transform.localPosition;
				distRemainingBeforeClick -= Mathf.Abs(Vector3.Magnitude(curr - prev));
				if (distRemainingBeforeClick < 0f)
				{
					distRemainingBeforeClick = distBetweenClicks;
					SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("ItemFocusTick", 0.05f, 0.15f, 1));
				}
				prev = curr;
				yield return float.NegativeInfinity;
			}
		}

		private IEnumerator<float> PlayClicksForRotation()
		{
			Vector3 prev = base.transform.localEulerAngles;
			// The same distance counter as the other tick routines, applied to the change in Euler
			// angles: one tick per 32 degrees of summed rotation.
			float distBetweenClicks = 32f;
			float distRemainingBeforeClick = distBetweenClicks;
			while (true)
			{
				Vector3 curr = base.transform.localEulerAngles;
				distRemainingBeforeClick -= Mathf.Abs(Vector3.Magnitude(curr - prev));
				if (distRemainingBeforeClick < 0f)
				{
					distRemainingBeforeClick = distBetweenClicks;
					SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("ItemFocusTick", 0.05f, 0.15f, 1));
				}
				prev = curr;
				yield return float.NegativeInfinity;
			}
		}

		public void StopTicking()
		{
			Routines.Kill(_tickingTag);
		}

		public void PrepareForMicrophoneBlowing(bool state)
		{
			// Fades gloss to zero while state is true and back to the value cached in Init when it
			// is false. The tween shares the shake tag, so a later StopShaking, DemoShake or
			// PerformCountdown cuts it short.
			_cartMaterial.DOFloat(state ? 0f : _normalSmoothnessOnShader, "_Glossiness", 0.5f).SetId(_tag);
		}

		/// <summary>
		/// Only the screen palette changes here; the new alpha shows up the next time
		/// SetRandomScreenTextColors applies a screen colour.
		/// </summary>
		private void SetScreenColorAlpha(float newAlpha)
		{
			for (int i = 0; i < _screenColors.Length; i++)
			{
				_screenColors[i].a = newAlpha;
			}
		}

		/// <summary>
		/// Each cycle fades the screen to 0.3 alpha over 2 s, holds for 2 s, fades to 0.8 over 2 s
		/// and holds again, so one cycle lasts 8 s. It runs until the shake tag is killed.
		/// </summary>
		private IEnumerator<float> DemoShelfRoutine(int ndx)
		{
			yield return Timing.WaitForSeconds(ndx);
			while (true)
			{
				_screenMaterial.DOFade(0.3f, 2f).SetId(_tag);
				yield return Timing.WaitForSeconds(4f);
				_screenMaterial.DOFade(0.8f, 2f).SetId(_tag);
				yield return Timing.WaitForSeconds(4f);
			}
		}

		public void Explode(float destroyAfter)
		{
			StopShaking();
			float force = 20f;
			float torque = 200f;
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound("Shatter", 0.1f);
			// Each direct child of the model parent gets its own Rigidbody and flies off on its
			// own path. The random direction is stretched 3x on x and squashed to 0.5 on the axis
			// used for z, and every child gets the same upward force of 100.
			foreach (Transform child in _parent)
			{
				Rigidbody rigidbody = child.gameObject.AddComponent<Rigidbody>();
				Vector2 unitCirclePosition = VectorUtils.GetUnitCirclePosition(Random.Range(0, 360));
				unitCirclePosition.Scale(new Vector2(3f, 0.5f));
				rigidbody.AddForce(unitCirclePosition.x * force, 100f, unitCirclePosition.y * force);
				rigidbody.AddTorque(Random.value * torque, Random.value * torque, Random.value * torque);
			}
		}

		/// <summary>
		/// Draws random weights and scales them so they add up to totalDuration; draws of 0.2, 0.3
		/// and 0.5 with a total of 2 give 0.4, 0.6 and 1.0.
		/// </summary>
		private float[] GetRandomDelays(int howMany, float totalDuration)
		{
			float[] delays = new float[howMany];
			float sum = 0f;
			for (int i = 0; i < delays.Length; i++)
			{
				float value = Random.value;
				delays[i] = value;
				sum += value;
			}
			for (int j = 0; j < delays.Length; j++)
			{
				delays[j] = delays[j] / sum * totalDuration;
			}
			return delays;
		}

		private void SetRandomScreenTextColors()
		{
			int textIndex = Random.Range(0, _textColors.Length);
			int screenIndex = textIndex;
			// Rerolls until the screen index differs from the text index, so text and screen never
			// show the same palette entry; this needs more than one entry, and the palette has
			// five.
			while (textIndex == screenIndex)
			{
				screenIndex = Random.Range(0, _textColors.Length);
			}
			_screenText.color = _textColors[textIndex];
			_screenMaterial.color = _screenColors[screenIndex];
		}

		private IEnumerator<float> DemoCartScreenTextRoutine(float shakeTime, float power)
		{
			// power is rounded to get the number of iterations, so shakeTime 1 and power 5 give
			// five 0.2 s iterations; a power below 0.5 rounds to zero, and the screen text is left
			// as it was.
			int iters = Mathf.RoundToInt(1f * power);
			float iterTime = shakeTime / iters;
			for (int i = 0; i < iters; i++)
			{
				// Each iteration splits into three random spans: the text shows (90% chance) with
				// fresh colours, goes blank, shows again (90% chance), and ends blank.
				float[] rands = GetRandomDelays(3, iterTime);
				if (Random.value > 0.1f)
				{
					_screenText.text = _textToShow;
					SetRandomScreenTextColors();
				}
				yield return Timing.WaitForSeconds(rands[0]);
				_screenText.text = string.Empty;
				yield return Timing.WaitForSeconds(rands[1]);
				if (Random.value > 0.1f)
				{
					_screenText.text = _textToShow;
					SetRandomScreenTextColors();
				}
				yield return Timing.WaitForSeconds(rands[2]);
				_screenText.text = string.Empty;
			}
		}

		public void StopShaking()
		{
			Routines.Kill(_tag);
		}

		/// <summary>
		/// The countdown runs under its own tag because each shake it starts calls DemoShake, which
		/// kills the shared tag; on that tag the countdown would end itself.
		/// </summary>
		public void PerformCountdown(float time)
		{
			Routines.Kill(_tag);
			ResetCartToNormalState();
			SetScreenColorAlpha(1f);
			Timing.RunCoroutine(PerformCountdownRoutine(time), _countdownTag);
		}

		private IEnumerator<float> PlayBadBeeps(float duration)
		{
			MinMax pitchRange = new MinMax(0.8f, 1.2f);
			PlayingSound ps = null;
			float counter = duration;
			float delay = 0f;
			while (counter > 0.125f)
			{
				if (ps == null || delay <= 0f)
				{
					// Pitch moves from 0.8 toward 1.2 as the elapsed fraction grows. The next beep
					// starts after 75% of the clip's length at that pitch, so a 1 s clip at pitch
					// 1.0 repeats every 0.75 s. Beeping stops once less than 0.125 s is left.
					float pitch = pitchRange.GetLerped((duration - counter) / duration);
					ps = SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams(pitch, 0.5f, "BadBeep", 1, false));
					delay = ps._source.clip.length / pitch * 0.75f;
				}
				delay -= Time.deltaTime;
				counter -= Time.deltaTime;
				yield return float.NegativeInfinity;
			}
		}

		private IEnumerator<float> PerformCountdownRoutine(float totalTime)
		{
			float timeRemaining = totalTime;
			float timeMax = totalTime;
			MinMax powerRange = new MinMax(1f, 5f);
			MinMax timeRange = new MinMax(1f, 0.5f);
			float shakeCounter = 0f;
			Timing.RunCoroutine(PlayBadBeeps(timeMax), _countdownTag);
			while (timeRemaining > 0f)
			{
				shakeCounter -= Time.deltaTime;
				timeRemaining -= Time.deltaTime;
				if (shakeCounter <= 0f)
				{
					// fraction falls from 1 to 0, so shakes get shorter (1s to 0.5s) and weaker (5 to
					// 1) as time runs out.
					float fraction = timeRemaining / timeMax;
					shakeCounter = timeRange.GetLerped(fraction);
					DemoShake(shakeCounter, powerRange.GetLerped(fraction));
					// fraction 1 gives 4, and just below 1 gives 3 down to 0 near the end;
					// fraction 0.6 gives floor(2.4) = 2, shown as ":02". This runs after
					// DemoShake, which set the demo text, so the flickering screen shows the
					// countdown digit instead.
					int digit = Mathf.FloorToInt(Mathf.Lerp(0f, 4f, fraction));
					_textToShow = ":0" + Mathf.CeilToInt(digit);
				}
				yield return float.NegativeInfinity;
			}
		}

		private void ResetCartToNormalState()
		{
		}

		public void DemoShake(float shakeTime, float power)
		{
			Routines.Kill(_tag);
			ResetCartToNormalState();
			_textToShow = _demoText;
			// The punch offset uses random x and y parts with zero z, scaled by 0.005*power, and
			// is played linearly over shakeTime.
			Vector3 randomDirections = VectorUtils.GetRandomDirections();
			randomDirections.Scale(new Vector3(Random.value, Random.value, 0f));
			randomDirections *= 0.005f * power;
			int index = Random.Range(0, _eases.Length);
			_parent.DOPunchPosition(randomDirections, shakeTime).SetId(_tag).SetEase(Ease.Linear);
			Timing.RunCoroutine(DemoCartScreenTextRoutine(shakeTime, power), _tag);
			Timing.RunCoroutine(GlitchBoxModelRoutine(shakeTime, power), _tag);
		}

		private IEnumerator<float> GlitchBoxModelRoutine(float time, float power)
		{
			// Both model materials tint halfway to red over the first half of the shake and return
			// to the original colour over the second half.
			Color reddish = Color.Lerp(_originalCartColor, Color.red, 0.5f);
			for (int i = 0; i < _modelMaterials.Length; i++)
			{
				Material mat = _modelMaterials[i];
				mat.DOColor(reddish, time * 0.5f).SetId(_tag);
				mat.DOColor(_originalCartColor, time * 0.5f).SetId(_tag).SetDelay(time * 0.5f);
			}
			// The shake runs round(8*power) steps. Even steps shift the texture offset randomly by
			// up to 0.04*power and restore the original scale; odd steps zero the offset and
			// jitter the parent's scale by 0.03*power. The wait sits inside the per-material loop,
			// so each step waits its delay once per material.
			int iterations = Mathf.RoundToInt(8f * power);
			float[] delays = GetRandomDelays(iterations, time);
			float offsetPower = 0.04f * power;
			for (int k = 0; k < delays.Length; k++)
			{
				for (int l = 0; l < _modelMaterials.Length; l++)
				{
					Material material = _modelMaterials[l];
					bool even = k % 2 == 0;
					float offset = (even ? offsetPower : 0f);
					material.SetTextureOffset("_MainTex", new Vector2(Random.Range(0f - offset, offset), Random.Range(0f - offset, offset)));
					Vector3 jitter = ((!even) ? VectorUtils.GetRandomDirections() : Vector3.zero);
					jitter *= 0.03f * power;
					_parent.localScale = _originalScale + jitter;
					yield return Timing.WaitForSeconds(delays[k]);
				}
			}
		}
	}
}
