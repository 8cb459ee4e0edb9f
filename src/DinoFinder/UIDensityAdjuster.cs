/*
 * Sizes an Image to its sprite's pixel size times _widthUnits/_widthPixels, then shrinks it
 * uniformly to fit maxSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DinoFinder
{
    public class UIDensityAdjuster : KTBehavior
    {
        public float _widthUnits;
        public float _widthPixels;

        [HideInInspector]
        public Image _image;

        public virtual void Init(Sprite spriteToUse, Vector2 maxSize)
        {
            _image = GetComponent<Image>();
            _image.sprite = spriteToUse;
            RectTransform rt = GetComponent<RectTransform>();
            float currentWidthPixels = _image.sprite.textureRect.width;
            float currentHeightPixels = _image.sprite.textureRect.height;
            float newUnitMod = _widthUnits / _widthPixels;
            rt.sizeDelta = new Vector2(newUnitMod * currentWidthPixels, newUnitMod * currentHeightPixels);
            // Height is fitted first, then width, keeping the aspect ratio. At 1 unit per 100
            // pixels a 200x400 sprite becomes 2x4, and a 3x3 limit shrinks it to 1.5x3.
            if (rt.sizeDelta.y > maxSize.y)
            {
                rt.sizeDelta *= (maxSize.y / rt.sizeDelta.y);
            }

            if (rt.sizeDelta.x > maxSize.x)
            {
                rt.sizeDelta *= (maxSize.x / rt.sizeDelta.x);
            }
        }
    }
}
