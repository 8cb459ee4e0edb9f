/*
 * Both components turn a PixelCanvasState into a sprite: the hash decodes to width × height on/off
 * values and the hex color is parsed. PixelUtils then draws them over bg at width + 2 by height +
 * 2. PixelSignature places the result on a SpriteRenderer, and PixelSignatureUI places it on a UI
 * Image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PixelSignature : KTBehavior {
    public void Init (PixelCanvasState state, Texture2D bg) {
        bool[] on = Crypto.DecodeBools(state.hash, state.width * state.height);
        Color c = ColorUtils.HexToRGB(state.color);
        Sprite s = PixelUtils.DrawFromBoolArray(on, state.width + 2, state.height + 2, c, bg, 1);
        GetComponent<SpriteRenderer>().sprite = s;
    }
}

public class PixelSignatureUI : MonoBehaviour {
    public void Init (PixelCanvasState state, Texture2D bg) {
        bool[] on = Crypto.DecodeBools(state.hash, state.width * state.height);
        Color c = ColorUtils.HexToRGB(state.color);
        Sprite s = PixelUtils.DrawFromBoolArray(on, state.width + 2, state.height + 2, c, bg, 1);
        GetComponent<Image>().sprite = s;
    }
}
