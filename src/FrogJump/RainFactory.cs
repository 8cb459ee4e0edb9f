/*
 * Creates rain drop and splash objects under "RainLayer", which Init must find first. A drop's
 * sprite, mirroring and stretch follow the model's wind, with its strength clamped to 0–1.
 */
using UnityEngine;

namespace FrogJump
{
	public class RainFactory : SingletonKTBehavior<RainFactory>
	{
		public GameObject _dropPrefab;
		public GameObject _splashPrefab;
		public Sprite[] _drops;
		public Sprite[] _splashAnim;
		private Transform _rainLayer;

		private MinMax _rainScaleRange = new MinMax(1,5);

		public void Init()
		{
			_rainLayer = GameObject.Find("RainLayer").transform;
		}
			
		public GameObject MakeRainDrop()
		{
			// Example: wind -0.5 with 5 drop sprites gives side 1 and sprite index round(0.5*4)=2,
			// and the y scale comes from _rainScaleRange (1..5) lerped at 0.5. Positive wind gives
			// side -1, which mirrors the drop on x.
			float wind = Mathf.Clamp01(Mathf.Abs(SingletonKTBehavior<FJGameModel>.instance._currentWind));
			int side = SingletonKTBehavior<FJGameModel>.instance._currentWind < 0? 1: -1;
			int rand = Mathf.RoundToInt(wind*(_drops.Length-1));
			float scale = _rainScaleRange.GetLerped(1-wind);
			GameObject rainDrop = Instantiate(_dropPrefab, Vector3.zero, _dropPrefab.transform.rotation);
			rainDrop.transform.SetParent(_rainLayer);
			rainDrop.transform.localScale = new Vector3(side,scale,1);
			rainDrop.GetComponent<DropBehavior>().Init(_drops[rand],0.25f);
			return rainDrop;
		}

		public GameObject MakeRainSplash()
		{
			GameObject rainDrop = Instantiate(_splashPrefab, Vector3.zero, _dropPrefab.transform.rotation);
			rainDrop.GetComponent<SplashBehavior>().Init(_splashAnim);
			rainDrop.transform.SetParent(_rainLayer);
			return rainDrop;
		}
	}
}
