using System.Collections.Generic;
using MEC;
using UnityEngine;
using DG.Tweening;

namespace FrogJump
{
	/// <summary>
	/// Runs the weather cycle and its rain effects. Init finds the sky layer and third background
	/// and starts two tagged coroutines. One resets the spawn areas from the main camera's
	/// orthographic bounds every 0.25 s; the other alternates sunny spells with storms. A storm
	/// picks a curve from _storms and a length from _stormDurationRange, tints background and
	/// clouds rainy, and notifies the controller. Each frame it compares one random value with the
	/// curve; a hit spawns a splash and a drop, plays two sounds and punches a random shiverable's
	/// scale.
	/// </summary>
	public class RainManager : SingletonKTBehavior<RainManager>
	{
		public AnimationCurve _dropCurve;
		public AnimationCurve _splashCurve;
		public AnimationCurve[] _storms;
		public Color _rainyColor;
		public Color _sunnyColor;
		public MinMax _stormDurationRange = new MinMax(10,30);
		public MinMax _niceWeatherDurationRange = new MinMax(2,2);
		public float _rainSoundSpeed = 1;

		float _colorChangeTime = 2;
		MinMax _rainSplashVolume = new MinMax(0.1f, 0.3f);
		MinMax _rainDropVolume = new MinMax(0.1f, 0.2f);
		MinMax _grayness = new MinMax(1.05f, 1.3f);

		private SpriteRenderer _bg3;
		private Transform _skyParent;
		private float _stormTimer;
		private AnimationCurve _currentStorm;
		private Color _currentColor;
		private MinMax _rainXRange;
		private MinMax _rainYRange;
		private MinMax _dropYRange;
		private string _tag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "rain");
			_skyParent = GameObject.Find("SkyLayer").transform;
			_bg3 = GameObject.Find("Background3").GetComponent<SpriteRenderer>();
			Timing.RunCoroutine(WeatherRoutine(), _tag);
			Timing.RunCoroutine(UpdateBoundsRoutine(), _tag);
		}
			
		private void ChangeBGColor(Color c, float t)
		{
			// _currentColor is set before the cloud loop because TintCloud reads it.
			_bg3.DOColor(c,t).SetId(_tag);
			_currentColor = c;
			foreach(Transform child in _skyParent)
			{
				TintCloud(child.GetComponent<SpriteRenderer>(), t);
			}
		}

		/// <summary>
		/// Recurses into children first, then tints this renderer with _currentColor times a fresh
		/// random factor of 1.05–1.3, so each cloud piece gets its own shade. Every child must have
		/// a SpriteRenderer.
		/// </summary>
		public void TintCloud(SpriteRenderer r, float t = 0)
		{
			foreach(Transform child in r.transform)
			{
				TintCloud(child.GetComponent<SpriteRenderer>(), t);
			}
			r.DOColor(_currentColor*_grayness.GetRandom(), t).SetId(_tag);
		}
						
		public IEnumerator<float> UpdateBoundsRoutine()
		{
			while(true)
			{
				Bounds b = CameraUtils.OrthographicBounds(SingletonKTBehavior<FJVO>.instance._mainCamera);
				// The spawn width overhangs the view by half its half-width on each side; for
				// example, bounds x -5..5 (extents 5) give -7.5..7.5.
				_rainXRange = new MinMax(b.min.x-(b.extents.x*0.5f),b.max.x+(b.extents.x*0.5f));
				// Drops start between the top edge and 1.2 times its y, while splashes land
				// 0.4–0.7 above the bottom edge.
				_rainYRange = new MinMax(b.max.y,b.max.y*1.2f);
				_dropYRange = new MinMax(b.min.y+0.4f,b.min.y+0.7f);
				yield return Timing.WaitForSeconds(0.25f);
			}
		}

		public IEnumerator<float> WeatherRoutine()
		{
			yield return Timing.WaitForSeconds(0.25f);
			// Sets the sunny colour instantly before the loop's two-second transitions.
			ChangeBGColor(_sunnyColor,0f);
			while(true)
			{
				ChangeBGColor(_sunnyColor, _colorChangeTime);
				yield return Timing.WaitForSeconds(_niceWeatherDurationRange.GetRandom());
				_currentStorm = _storms[Random.Range(0,_storms.Length)];
				_stormTimer = 0;
				float stormLength = _stormDurationRange.GetRandom();
				ChangeBGColor(_rainyColor, _colorChangeTime);
				SingletonKTBehavior<FJGameController>.instance.OnStartStorm();
				while(_stormTimer < stormLength)
				{
					// A curve value of 0.3 gives about a 30% chance per frame, so the rain rate
					// also depends on frame rate. All three checks share randomChance, so splash,
					// drop and shiver always occur together.
					float chanceOfRain = _currentStorm.Evaluate(_stormTimer/stormLength);
					float randomChance = Random.value;
					if (randomChance < chanceOfRain) 
					{
						MakeRainSplash();
						SoundLibrary.instance.PlaySound(new SoundParams("rainsplash",0.15f,_rainSplashVolume.GetRandom()));
					}
					if (randomChance < chanceOfRain) 
					{
						MakeRaindrop();
						SoundLibrary.instance.PlaySound(new SoundParams("raindrop_long",0.15f,_rainDropVolume.GetRandom()));
					}
					if (randomChance < chanceOfRain)
					{
						Transform localFrog = SingletonKTBehavior<FJGameModel>.instance.GetRandomShiverable();
						localFrog.DOPunchScale(new Vector3(0,0.05f,0), 0.25f).SetId(_tag);
					}
					// The timer grows by each frame's deltaTime because the loop yields once per
					// frame.
					_stormTimer += Time.deltaTime;
					yield return 0;
				}
				SingletonKTBehavior<FJGameController>.instance.OnStopStorm();
			}
		}

		private void MakeRainSplash()
		{
			GameObject splash = SingletonKTBehavior<RainFactory>.instance.MakeRainSplash();
			Vector3 splashPos = new Vector3(_rainXRange.GetRandom(),_dropYRange.GetLerped(_splashCurve.Evaluate(Random.value)),0);
			splash.transform.position = splashPos;
		}

		private void MakeRaindrop()
		{
			GameObject drop = SingletonKTBehavior<RainFactory>.instance.MakeRainDrop();
			Vector3 dropPos = new Vector3(_rainXRange.GetRandom(),_rainYRange.GetLerped(_dropCurve.Evaluate(Random.value)),0);
			drop.transform.position = dropPos;
		}
	}
}
