/*
 * Shows a prefixed score in a UI text and can make it flicker between its colour and a 5% darker
 * shade. Init must run first to cache the text and tag.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;
using TMPro;

namespace FrogJump
{
	public class ScoreTextBehavior : KTBehavior
	{
		private int _scoreShown;
		private TextMeshProUGUI _text;
		private float _stayOnTime = 3;
		private string _tag;
		public string _prefix;

		public void Init()
		{
			_text = GetComponent<TextMeshProUGUI>();
			_text.text = string.Empty;
			_tag = Routines.GetTag(this, "stb");
		}

		public void ShowScore(int score, bool sparkle, Color c)
		{
			_scoreShown = score;
			// A zero or negative score clears the text, prefix included.
			_text.text = _scoreShown <= 0? string.Empty:_prefix+_scoreShown.ToString();
			_text.color = c;
			if (sparkle)
			{
				Sparkle();
			}
		}

		private void Sparkle()
		{
			// Killing the tag first restarts the flicker instead of running two at once.
			Timing.KillCoroutines(_tag);
			Timing.RunCoroutine(SparkleRoutine(), _tag);
		}

		private IEnumerator<float> SparkleRoutine()
		{
			float count = 0;
			float step = 0.125f;
			bool toggle = false;
			Color original = _text.color;
			float darken = 0.95f;
			Color dark = _text.color*new Color(darken,darken,darken,1);
			// Three seconds in 0.125 s steps is 24 passes starting dark, so the last pass leaves
			// the original colour.
			while(count< _stayOnTime)
			{
				_text.color = toggle ? original: dark;
				count+=step;
				toggle = !toggle;
				yield return Timing.WaitForSeconds(step);
			}
		}
	}
}
