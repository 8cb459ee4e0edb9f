/*
 * Plays the named sound repeatedly from Start in a tagged coroutine, at a random volume of
 * 0.1–0.5. Between plays it waits 0.01–0.1 s times _rainSpeed, so a larger _rainSpeed spaces the
 * sounds further apart.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
namespace FrogJump
{
	public class RainSound : KTBehavior
	{
		public string _soundName;
		public float _rainSpeed = 1;

		MinMax _rainDelay = new MinMax(0.01f, 0.1f);
		MinMax _rainVolume = new MinMax(0.1f, 0.5f);
		
		void Start()
		{
			string tag = Routines.GetTag(this, "rs");
			Timing.RunCoroutine(RainLoop(), tag);
		}

		IEnumerator<float> RainLoop()
		{
			while(true)
			{
				yield return Timing.WaitForSeconds(_rainDelay.GetRandom()*_rainSpeed);
				string rainName = _soundName;
				SoundLibrary.instance.PlaySound(new SoundParams(rainName, 0.3f, _rainVolume.GetRandom()));
			}
		}
	}
}
