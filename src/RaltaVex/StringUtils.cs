using System;


    public static class StringUtils
    {
        /// <summary>
        /// Seeded from the clock ticks cast to int, so two runs at different times get different
        /// names.
        /// </summary>
        static Random random = new Random((int)DateTime.Now.Ticks);
        
        static char[] vowels = new char[] { 'a', 'e', 'i', 'o', 'u' };
        static string[] vowelDigraphs = new string[] { "au", "ee", "ai", "oo", "ui" };
        static char[] consonants = new char[] { 'b', 'c', 'd', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'p', 'q', 'r', 's', 't', 'v', 'w', 'x', 'y', 'z' };
        static string[] startPairs = new string[] { "th", "ch", "sh", "st", "sc", "sk", "sl", "pl", "tr", "pr", "cl", "fr" };
        static string[] endPairs = new string[] { "th", "ch", "sh", "rn", "rg", "rd", "rk", "rt", "rp", "lp", "lm", "lk" };

        private enum ConsonantSoundType { Start, Middle, End };

        static private string GetVowelSound()
        {
            string s = string.Empty;

            // The range is 5*3+5 = 20. Values 0-14 fold down to a single vowel (75%), and 15-19
            // fold to digraph index 0-4 (25%).
            int vowelNumber = random.Next(vowels.Length * 3 + vowelDigraphs.Length);//make it more likely to get a single vowel than it is to get a digraph

            if (vowelNumber >= vowels.Length)
            {
                // Two subtractions are enough: for example 17 becomes 12, then 7, so digraph index
                // 2 ("ai"). 12 becomes 7, then 2, so vowel index 2.
                vowelNumber -= vowels.Length;    
            }
            if (vowelNumber >= vowels.Length)
            {
                vowelNumber -= vowels.Length;
            }

            if (vowelNumber >= vowels.Length)
            {
                s += vowelDigraphs[vowelNumber - vowels.Length];
            }
            else
            {
                s += vowels[vowelNumber];
            }

            return s;
        }

        static private string GetConsonantSound(ConsonantSoundType type)
        {
            string s = string.Empty;

            if (type == ConsonantSoundType.Start)
            {
                // 22 consonants plus 12 pairs gives 34 choices, so a pair is picked 12 times in
                // 34.
                int startSoundsCount = consonants.Length+startPairs.Length;

                int rand = random.Next(startSoundsCount);
                if (rand < consonants.Length)
                {
                    s += consonants[rand];
                }
                else
                {
                    s += startPairs[rand - consonants.Length];
                }  
            }
            else if (type == ConsonantSoundType.End)
            {
                int endSoundsCount = consonants.Length + endPairs.Length;

                int rand = random.Next(endSoundsCount);
                if (rand < consonants.Length)
                {
                    s += consonants[rand];
                }
                else
                {
                    s += endPairs[rand - consonants.Length];
                }  
            }
            else
            {
                // Middle sounds are always a single consonant, never a pair.
                int rand = random.Next(consonants.Length);
                s += consonants[rand];
            }

            return s;            
        }

        /// <summary>
        /// Generates a random pronounceable name
        /// </summary>
        static public string RandomName()
        {
            string s = string.Empty;
            // One time in six there is no starting consonant.
            int chooseStart = random.Next(6);
            if (chooseStart != 0)
            {
                s += GetConsonantSound(ConsonantSoundType.Start);
            }

            // Vowel, consonant, vowel is always added, so s is never empty and s[0] below cannot
            // go out of range.
            s += GetVowelSound();

            s += GetConsonantSound(ConsonantSoundType.Middle);

            s += GetVowelSound();

            // One time in four there is no ending consonant.
            int chooseEnd = random.Next(4);
            if (chooseEnd != 0)
            {
                s += GetConsonantSound(ConsonantSoundType.End);
            }
            
            char[] letters = s.ToCharArray();
            letters[0] = System.Char.ToUpper(s[0]);

            return new string(letters);
        }

        /// <summary>
        /// Get the original integer formatted place at the end, like 1st, 2nd, 3rd, 4th
        /// </summary>
        static public string GetPlaceString(int number)
        {
            int lastDigit = number % 10;

            string returnString = "th";

            // 11, 12 and 13 take "th" despite their last digit. For example 12 gives "12th" and 22
            // gives "22nd".
            if (number < 14 && number > 10)
            {
                returnString = "th";
            }
            else if (lastDigit == 1)
            {
                // For negative numbers the C# remainder keeps the sign, so they always end in
                // "th", e.g. -1 gives "-1th".
                returnString = "st";
            }
            else if (lastDigit == 2)
            {
                returnString = "nd";
            }
            else if (lastDigit == 3)
            {
                returnString = "rd";
            }

            return number + returnString;
        }

        static int tagCount = 0;

        /// <summary>
        /// A tag no other call has returned, e.g. "coin_12", for MEC coroutines and DOTween ids.
        /// </summary>
        static public string MakeTag(string prefix)
        {
            tagCount++;
            return prefix + "_" + tagCount;
        }

        /// <summary>
        /// The number with pad put in front until it is at least width long, e.g. 7, "0", 3
        /// gives "007". Longer numbers are not cut.
        /// </summary>
        static public string ZFillNumber(int number, string pad, int width)
        {
            string s = number.ToString();
            while (s.Length < width && !string.IsNullOrEmpty(pad))
            {
                s = pad + s;
            }
            return s;
        }

        /// <summary>
        /// Replaces only the first occurrence of search; text without it comes back unchanged.
        /// </summary>
        static public string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        static public string Reverse(string s)
        {
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Rough English syllable count: each run of vowels (y included) is one syllable, a
        /// silent final "e" is not, and a word with letters has at least one.
        /// </summary>
        static public int CountApproximateSyllables(string word)
        {
            string w = word.ToLowerInvariant();
            int count = 0;
            bool lastWasVowel = false;
            bool hasLetter = false;
            for (int i = 0; i < w.Length; i++)
            {
                bool isVowel = "aeiouy".IndexOf(w[i]) >= 0;
                if (isVowel && !lastWasVowel)
                {
                    count++;
                }
                lastWasVowel = isVowel;
                hasLetter |= char.IsLetter(w[i]);
            }
            if (w.EndsWith("e") && !w.EndsWith("le") && count > 1)
            {
                count--;
            }
            if (count == 0 && hasLetter)
            {
                count = 1;
            }
            return count;
        }
    }
