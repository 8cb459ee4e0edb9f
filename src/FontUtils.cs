using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class FontUtils {
    /// <summary>
    /// Returns a bool[] mask of which pixels in the character are filled in,
    /// made using BitmapFont Maker font.
    /// </summary>
    /// <param name="character"> int character number (should be UInt)</param>
    /// <param name="bitmapFontMakerText"> bitmapfontmaker.json</param>
    /// <param name="rowSize"> How many pixels are in each row</param>
    public static bool[] GetBMFM2Bools(int character, TextAsset bitmapFontMakerText, int rowSize = 16) {
        // The whole JSON is parsed again on every call. The character code is looked up as a
        // string key.
        var o = JsonConvert.DeserializeObject<Dictionary<string, object>>(bitmapFontMakerText.text);
        uint[] curChar = JsonConvert.DeserializeObject<uint[]>(o[character.ToString()].ToString());

        // This will tell the bits for EACH ROW in the picture
        // Split into multiple rows because the bits tell us information from bottom-to-top starting at the bottom
        // That means the first bit is the LAST row's information, and the last bit is the FIRST row's information
        // So later on after we figure out which row is the biggest, we have to add "0" onto the fron of the other rows
        // so that they're all the same size, and reverse it so that we get it in the order that we can use for a pixel drawing function later
        // with a double for loop instead of a single loop that I started to write.
        List<string> rows = new List<string>();
        // We need to find which row has the most bits, if they're not all the same 
        // (DBM's font isn't always 16x16 for each character - Stacy is taller)
        int rowFilledIn = 0;

        for (int i = 0; i < curChar.Length; i++) {
            // Binary with no leading zeros, e.g. 5 gives "101", so row widths vary and are padded
            // below.
            var s = Convert.ToString(curChar[i], 2);
            if(s.Length > rowFilledIn) {
                rowFilledIn = s.Length;
            }
            
            // This line, amazingly, was necessary for getting most characters to work properly.
            // However, it doesn't work for the Stacy character, and then makes additional characters missing, too, 
            // weirdly, AND when i remove it, other characters throw exceptions while it works on what we need, cool. 
            // This is also NECESSARY for stacy's moving "c" display, interestingly. 
            // STILL not sure why this is needed though, or what went wrong before/hwo its ruining characters on how its displaying.
            // BMFM2 just has a very strange way of doing things {_____}
            if(s == "0") {
                continue;
            }
            rows.Add(s);
        }

        // The side becomes the larger of the widest row and the row count, so the grid stays
        // square.
        if (rows.Count > rowFilledIn) {
            rowFilledIn = rows.Count;
        }

        for(int i = 0; i < rows.Count; i++) {
            // Left-pad to the full side, e.g. side 4 turns "101" into "0101".
            while(rows[i].Length < rowFilledIn) {
                rows[i] = "0" + rows[i];
            }
        }
        
        bool[] allBools = new bool[rowFilledIn*rowFilledIn];

        int index = 0;
        // Rows are read last to first and each one is reversed. With fewer rows than the side, the
        // end of the array stays false.
        for(int i = rows.Count-1; i >= 0; i--) {
            var r = StringUtils.Reverse(rows[i]);
            for(int j = 0; j < r.Length; j++) {
                allBools[index] = r[j] == '1';
                index++;
            }
        }


        return allBools;
    }
}
