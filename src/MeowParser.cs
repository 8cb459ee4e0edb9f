/*
 * Turns a line of dialogue into a sequence of meow phonemes and pauses. Each space-separated word
 * has its punctuation stripped. Its remaining length, and for English its syllables, sets how many
 * meows it gets. The stripped punctuation decides whether its last meow becomes a question or
 * exclamation meow, and which pause follows the word.
 */
using LivingRoom;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeowParser
{


	string _questionMarks = "??︖﹖？";
	string _exclamationMarks = "!ǃ︕﹗！";
	string _fullStops = ".։۔。﹒．｡";
	string _colons = ":˸⦂꞉︓﹕：\uDB40\uDC3A";
	string _semicolons = ";︔﹔；\uDB40\uDC3B";
	string _commas = ",、，";
	/// <summary>
	/// Removes every character of unwanted from text and returns true only if something was
	/// removed, which is how the parser learns which punctuation a word carried.
	/// </summary>
	bool TryRemoveChars(string unwanted, string text, out string cleaned)
	{
		char[] forbiddenChars = unwanted.ToCharArray();
		cleaned = new string(text.Where(c => !forbiddenChars.Contains(c)).ToArray());
		return cleaned != text;
	}
	
	/// <summary>
	/// Example: a Chinese word of 5 characters gives ceil(3.3) = 4 meows. English words under 3
	/// characters get none, otherwise their syllables capped at 2. Other languages give 2 above 7
	/// characters, 1 for 5 to 7, else 0.
	/// </summary>
	int GetMeowsForCharCount(int charCount, string word, TLanguage language)
	{


		if (language == TLanguage.ZH_HANS || language == TLanguage.ZH_HANT)
		{
			return Mathf.CeilToInt(charCount*0.66f);
		}
		else if(language == TLanguage.EN)
		{
			var syls = StringUtils.CountApproximateSyllables(word);
			if (charCount < 3)
			{
				return 0;
			}
			return Mathf.Min(syls, 2);
		}
		else
		{
			if (charCount > 7)
				return 2;
			
			if (charCount > 4)
				return 1;
		}
		return 0;
	}


	public MeowPhoneme[] ParseToMeows(string text, TLanguage language)
	{
		
		var words = text.Split(' ');
		List<MeowPhoneme> phonemes = new List<MeowPhoneme>();
		var printString = "MEOW PARSE SUMMARY: \n\n";
		for (int i = 0; i < words.Length; i++, printString += "\n")
		{
			var q = words[i];
			var removedQuestion = TryRemoveChars(_questionMarks,q, out q);
			var removedExclamation = TryRemoveChars(_exclamationMarks, q, out q);
			var removedDeclaration = TryRemoveChars(_fullStops, q, out q);
			var removedColons = TryRemoveChars(_colons, q, out q);
			var removedSemiColons = TryRemoveChars(_semicolons, q, out q);
			var removedCommas = TryRemoveChars(_commas, q, out q);


			var charCount = q.Length;
			var meows = GetMeowsForCharCount(charCount, q, language);
			for (int j = 0; j < meows; j++)
			{
				phonemes.Add(MeowPhoneme.MEOW);
			}
			printString += words[i] + " --> " + q + " (" + meows + ") meows: " + meows;

			if (removedQuestion && phonemes.Count > 0)
			{
				phonemes.RemoveAt(phonemes.Count - 1);
				phonemes.Add(MeowPhoneme.MEOW_QUESTION);
				printString += "q";
			}
			// If a word carried both marks, the exclamation meow replaces the question meow just
			// added.
			if (removedExclamation && phonemes.Count > 0)
			{
				phonemes.RemoveAt(phonemes.Count - 1);
				phonemes.Add(MeowPhoneme.MEOW_EXCLAMATION);
				printString += "x";
			}
			
			// No pause follows the final word.
			if (i == words.Length-1)
			{
				continue;
			}
			

			if (removedDeclaration || removedColons || removedQuestion || removedExclamation)
			{
				phonemes.Add(MeowPhoneme.LONG_PAUSE);
				printString += "__";
			}
			else if (removedSemiColons || removedCommas)
			{
				phonemes.Add(MeowPhoneme.SHORT_PAUSE);
				printString += "_";
			}
			else 
			{
				phonemes.Add(MeowPhoneme.WORD_PAUSE);
				printString += "-";
			}
		}
		if(SingletonMonoBehavior<LivingRoom.ModuleModel>.instance._debugMailCat)
		Debug.Log("MEOWs PARSED TO:\n" + printString);
		return phonemes.ToArray();
	}
}
