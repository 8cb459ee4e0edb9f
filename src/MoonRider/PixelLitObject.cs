/*
 * Gives a sprite its own material from the shared pixel-lit shader, then updates the shader's
 * light position and strength from the moon.
 */
using UnityEngine;

namespace MoonRider {
	public class PixelLitObject : KTBehavior {
		private Material _mat;
		private GameObject _litObj;
		private Vector2 _sheetDims;
		private Vector2 _moonObjExtents;

		private float _initialLightIntensity;
		private float _lightOffset;
		private float _lightDampening = 0.75f;
		private MinMax _intensityRange = new MinMax(0f, 0.3f);

		public void Init(float lightIntensity = 0.15f) {
			Material newMat = new Material(MRVO.instance._pixelLitShader);
			gameObject.GetComponent<SpriteRenderer>().material = newMat;
			_litObj = this.gameObject;

			_initialLightIntensity = lightIntensity;
			_lightOffset = lightIntensity * _lightDampening;

			Sprite s = gameObject.GetComponent<SpriteRenderer>().sprite;
			_sheetDims = new Vector2(s.rect.width, s.rect.height);

			_mat = _litObj.GetComponent<SpriteRenderer>().material;

			_mat.SetFloat("_LightStrength", lightIntensity);
			_mat.SetFloat("_Pixelated", 0);
		}

		public void UpdateLighting(Vector3 moonPos, float moonCoverage, float moonBrightness) {
			// Packs the moon position into xy and the sprite's pixel size into zw.
			_mat.SetVector("_LightPos", new Vector4(moonPos.x, moonPos.y, _sheetDims.x, _sheetDims.y));

			float lightStrength = _initialLightIntensity + _intensityRange.GetLerped(moonBrightness);

			// This is a dampened brightness term plus a fixed floor. With initial 0.15 and a lerp
			// result of 0.3, strength is 0.45 × 0.75 + 0.1125 = 0.45 at no coverage and 0.1125 at
			// full coverage.
			float newLightStrength = ((lightStrength) * (1f - moonCoverage) * _lightDampening) + _lightOffset;

			_mat.SetFloat("_LightStrength", newLightStrength);
		}

	}
}
