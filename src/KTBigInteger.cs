using System;

namespace KT
{
    /// <summary>
    /// A whole number of any size that converts between number bases (2 to 36), e.g. a string
    /// of 0s and 1s to a short base-36 code and back.
    /// </summary>
    public class BigInteger
    {
        const string DIGITS = "0123456789abcdefghijklmnopqrstuvwxyz";

        System.Numerics.BigInteger _value;

        /// <summary>
        /// Reads value as digits in the given base; letters may be either case. An empty
        /// string is 0.
        /// </summary>
        public BigInteger(string value, int radix)
        {
            CheckRadix(radix);
            _value = System.Numerics.BigInteger.Zero;
            foreach (char c in value.ToLowerInvariant())
            {
                int digit = DIGITS.IndexOf(c);
                if (digit < 0 || digit >= radix)
                {
                    throw new FormatException("'" + c + "' is not a base " + radix + " digit in " + value);
                }
                _value = _value * radix + digit;
            }
        }

        /// <summary>
        /// The digits in the given base with no leading zeros; 0 is "0".
        /// </summary>
        public string ToString(int radix)
        {
            CheckRadix(radix);
            if (_value.IsZero)
            {
                return "0";
            }
            var chars = new System.Text.StringBuilder();
            System.Numerics.BigInteger v = _value;
            while (!v.IsZero)
            {
                int digit = (int)(v % radix);
                chars.Insert(0, DIGITS[digit]);
                v /= radix;
            }
            return chars.ToString();
        }

        static void CheckRadix(int radix)
        {
            if (radix < 2 || radix > DIGITS.Length)
            {
                throw new ArgumentOutOfRangeException("radix", "Base must be 2 to 36.");
            }
        }
    }
}
