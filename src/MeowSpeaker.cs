/*
 * Plays a line of dialogue as cat sounds. Speak parses the text into phonemes with MeowParser and
 * turns each into a MeowSound whose length comes from its clip or from the MeowStyle pause times.
 * It then prepends a half-second pause and runs a tagged coroutine that plays each non-pause sound
 * and waits its length. MeowStyle supplies clip names and pause durations, and Init must run first
 * so the coroutine tag exists.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using MEC;

public class MeowSpeaker : KTBehavior
{
	public MeowStyle _style;
	public MeowPhoneme[] _phonemes;

	string _speakingTag;

	public void Init()
	{
		_speakingTag = Routines.GetTag(this, "meowp");
	}

	bool IsPause(MeowPhoneme p)
	{
		if(p == MeowPhoneme.LONG_PAUSE ||
			p == MeowPhoneme.SHORT_PAUSE||
			p== MeowPhoneme.WORD_PAUSE)
		{
			return true;
		}
		return false;
	}

	public float Speak(string words)
	{
		var parser = new MeowParser();
		_phonemes = parser.ParseToMeows(words, Translation.instance._currentLanguage);
		MeowSound[] sounds= new  MeowSound[_phonemes.Length];
		float totalTime = 0;
		for (int i = 0; i < _phonemes.Length; i++)
		{
			var phoneme = _phonemes[i];
			MeowSound m = null;
			if (IsPause(phoneme))
			{
				m = new MeowSound(phoneme, _style);
			}
			else
			{
				m = new MeowSound(phoneme, _style, new SoundParams(_style.GetMeowName(phoneme), 0.05f, .25f));
			}

			sounds[i]  = m;
			totalTime += m._length;
		}

		var pre = new MeowSound(MeowPhoneme.LONG_PAUSE, _style);
		pre._length = 0.5f;
		var list =  new List<MeowSound>(sounds);
		list.Insert(0,pre);
		sounds = list.ToArray();

		// Any line still playing is stopped first, so only one line runs per speaker.
		StopSpeaking();
		Timing.RunCoroutine(Speak(sounds), _speakingTag);
		// The returned time sums the parsed sounds only; the 0.5 s lead-in pause is not counted.
		return totalTime;
	}

	public void StopSpeaking()
	{
		Routines.Kill(_speakingTag);
	}

	IEnumerator<float> Speak(MeowSound[] sounds)
	{
		
		for (int i = 0; i < sounds.Length; i++)
		{
			var sound = sounds[i];
			

			if (IsPause(sound._phoneme))
			{
				
			}
			else
			{
				SingletonKTBehavior<SoundLibrary>.instance.PlaySound(sound._soundParams);
				
			}
			yield return Timing.WaitForSeconds(sound._length);
		}
	}
}

[System.Serializable]
public class MeowSound
{
	public MeowPhoneme _phoneme;
	public SoundParams _soundParams;
	public float _length;

	public MeowSound(MeowPhoneme phoneme, MeowStyle style, SoundParams soundParams)
	{
		_phoneme = phoneme;
		_soundParams = soundParams;
		// Example: a 1.0 s clip at pitch 2 gives 0.5 s, and a combination speed of 0.5 makes it
		// 0.25 s, so the next sound can start before this clip ends.
		_length = SingletonKTBehavior<SoundLibrary>.instance.FindClip(soundParams._name).length * (1 / soundParams._pitch);
		_length *= style._combinationSpeed;
	}

	/// <summary>
	/// Pause sounds get no SoundParams; the coroutine never plays them.
	/// </summary>
	public MeowSound(MeowPhoneme phoneme, MeowStyle style)
	{
		_phoneme = phoneme;
		_length = style.GetPauseTime(phoneme);
	}

	
	


}

[System.Serializable]
public class MeowStyle
{
	public string _meowPrefix;
	public int _meows;
	public string _declarationPrefix;
	public int _declarations;
	public string _questionPrefix;
	public int _questions;
	public string _exclamationPrefix;
	public int _exclamations;

	public float _pitch = 1;
	public float _combinationSpeed = 0.5f;
	public float _longPauseTime = 0.5f;
	public float _shortPauseTime = 0.25f;
	public float _wordPauseTime = 0.1f;

	public float GetPauseTime(MeowPhoneme p)
	{
		if (p == MeowPhoneme.LONG_PAUSE)
		{
			return _longPauseTime;
		}
		if (p == MeowPhoneme.SHORT_PAUSE)
		{
			return _shortPauseTime;
		}
		if (p == MeowPhoneme.WORD_PAUSE)
		{
			return _wordPauseTime;
		}
		return 0;
	}

	public string GetMeowName(MeowPhoneme p)
	{
		
		// Each prefix gets a random suffix from 1 to its count, since the int Random.Range
		// excludes the upper bound. With _meows = 3 the name ends in 1, 2 or 3.
		if((int)p == 0)
		{
			return _meowPrefix + UnityEngine.Random.Range(1, _meows + 1);
		}
		else if(p == MeowPhoneme.MEOW_DECLARATION)
		{
			return _declarationPrefix + UnityEngine.Random.Range(1, _declarations + 1);
		}
		else if (p == MeowPhoneme.MEOW_EXCLAMATION)
		{
			return _exclamationPrefix + UnityEngine.Random.Range(1, _exclamations + 1);
		}
		else if (p == MeowPhoneme.MEOW_QUESTION)
		{
			return _questionPrefix + UnityEngine.Random.Range(1, _questions + 1);
		}
		return "??";
	}
}
