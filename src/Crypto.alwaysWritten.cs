/*
 * Converts strings to and from Base64 and to and from DES ciphertext, packs bool arrays into
 * base-36 strings, and turns a PixelCanvasState into an underscore-delimited string and back.
 * Encrypt and Decrypt share the same static key and IV, so the same input always yields the same
 * ciphertext; the DB code relies on this when it encrypts a key name to look up an entry.
 */
using System;
using System.Security.Cryptography;
using System.IO;

public static class Crypto {
    static byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
    static byte[] iv = { 1, 2, 3, 4, 5, 6, 7, 8 };

    /// <summary>
    /// ASCII encoding replaces any character outside 0–127 with '?', so such text does not
    /// round-trip through Base64Decode.
    /// </summary>
    public static string Base64Encode(string plainText) {
      var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(plainText);
      return System.Convert.ToBase64String(plainTextBytes);
    }

    public static string Base64Decode(string base64EncodedData) {
      var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
      return System.Text.Encoding.ASCII.GetString(base64EncodedBytes);
    }

    /// <summary>
    /// The text is turned into UTF-16 bytes, encrypted in one final block with padding, and
    /// returned as Base64; Decrypt reverses these steps in the opposite order.
    /// </summary>
    public static string Encrypt(this string text) {
	    var provider = DES.Create();
        ICryptoTransform transform = provider.CreateEncryptor(key, iv);
        byte[] inputBytes = System.Text.Encoding.Unicode.GetBytes(text);
        byte[] outputBytes = transform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);

        return System.Convert.ToBase64String(outputBytes);
    }

    public static string Decrypt(this string text) {
		var provider = DES.Create();
        ICryptoTransform transform = provider.CreateDecryptor(key, iv);
        byte[] inputBytes = Convert.FromBase64String(text);

        byte[] outputBytes = transform.TransformFinalBlock(inputBytes, 0, inputBytes.Length);

        return System.Text.Encoding.Unicode.GetString(outputBytes);
    }

	/// <summary>
	/// Each bool becomes one binary digit, and the resulting number is written in base 36:
	/// [true,false,true] gives "101", which is 5, which gives "5". Leading false values vanish in
	/// the number, so DecodeBools needs the original length.
	/// </summary>
	public static string EncodeBools (bool[] bools) {
		string bin = String.Empty;
		for (int i = 0; i < bools.Length; i++) {
			bin += (bools[i] ? '1' : '0');
		}

		KT.BigInteger bigInt = new KT.BigInteger(bin, 2);
		return bigInt.ToString(36);
	}

	public static bool[] DecodeBools (string boolHash, int size) {
		KT.BigInteger bigInt = new KT.BigInteger(boolHash, 36);
		string bin = bigInt.ToString(2);
		// The array is left-padded with '0' up to size; a longer binary string is kept, so the
		// result can have more than size entries.
		while (bin.Length < size) {
			bin = '0' + bin;
		}
		bool[] bools = new bool[bin.Length];
		for (int i = 0; i < bin.Length; i++) {
			bools[i] = (bin[i] == '1' ? true : false);
		}
		return bools;
	}

	public static string EncodePixelState (PixelCanvasState state) {
        //2_19_18_19_wGsBAAAAABg-gRw_ForestBG_DD2A12_sDSf
        string delim = "_";
        return "" + state.version + 
            delim + state.width + 
            delim + state.height + 
            delim + state.padding + 
            delim + state.hash +
            delim + state.bgName + 
            delim + state.color + 
            delim + state.text;
    }

	/// <summary>
	/// The split is capped at 8 parts, so underscores in the last field (text) survive, while an
	/// underscore in any earlier field shifts the fields. Too few parts or a non-numeric size
	/// throws inside the try and gives null.
	/// </summary>
	public static PixelCanvasState DecodePixelState (string encoded) {
        try {
            var nDear = new PixelCanvasState();
            var split = encoded.Split("_".ToCharArray(), 8);
            nDear.version = split[0];
            nDear.width = int.Parse(split[1]);
            nDear.height = int.Parse(split[2]);
            nDear.padding = int.Parse(split[3]);
            nDear.hash = split[4];
            nDear.bgName = split[5];
            nDear.color = split[6];
            nDear.text = split[7];
            return nDear;
        } catch {
            return null;
        }
    }

}
