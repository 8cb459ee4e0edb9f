/*
 * Builds point-filtered, clamped textures: one stamps a bool mask in one color over a copy of a
 * background and returns it as a centered Sprite, the other copies a sprite's rect into a texture
 * of its own.
 */
using UnityEngine;

public static class PixelUtils {
    ///<summary>
    /// DrawingPadding is how many extra pixels are in each row and column (so the width and height need to
    /// be this much bigger)
    ///</summary>
    public static Sprite DrawFromBoolArray(bool[] drawing, int width, int height, Color c, Texture2D bgTexture, int drawingPadding) {
        var t = new Texture2D(width, height);
        t.wrapMode = TextureWrapMode.Clamp;
        t.filterMode = FilterMode.Point;
        
        var allPixels = new Color[width*height];
        var bgPix = bgTexture.GetPixels();
        // bgTexture must hold at least width*height pixels in the same row-major layout.
        var drawingWidth = width - drawingPadding*2;

        for(int i = 0; i < allPixels.Length; i++) {
            int row = Mathf.FloorToInt((float)(i/width));
            int col = i % width;

            // Rows count from the bottom, and the mask sits one pixel in from the left and bottom:
            // width 18 with padding 1 gives drawingWidth 16, and pixel 19 (row 1, col 1) reads
            // mask entry 0.
            int rd = row-1;
            int cd = col-1;

            allPixels[i] = bgPix[i];

            int ind = rd*drawingWidth + cd;

            if(rd > -1 && cd > -1 && cd < drawingWidth && ind < drawing.Length && drawing[ind]) {
                allPixels[i] = c;
            }
        }
        t.SetPixels(0, 0, width, height, allPixels, 0);
        t.Apply();

        return Sprite.Create(t, new Rect(0, 0, width, height), Vector2.one * 0.5f);
    }

	public static Texture2D Tex2DFromSprite( this Sprite s )
    {
		if(s == null) {
			Debug.LogError("Sent nil sprite to Tex2DFromSprite");
			return null;
		}

		Rect r = s.rect;
		int x = (int)r.x;
		int y = (int)r.y;
		int w = (int)r.width;
		int h = (int)r.height;
		
		Texture2D newText = new Texture2D(w, h);
		newText.filterMode = FilterMode.Point;
		newText.name = s.name;
		newText.wrapMode = TextureWrapMode.Clamp;

		Color[] colors = s.texture.GetPixels(x, y, w, h);
		newText.SetPixels(colors);
		newText.Apply();
		
		return newText;
    }
}
