/*
 * On each resize, matches the fitter's aspect ratio to the screen's before the base fitter runs.
 */
using UnityEngine;
using UnityEngine.UI;
	public class FitToEdge : AspectRatioFitter {
		protected override void OnRectTransformDimensionsChange () {
			base.aspectRatio = (float)Screen.width / Screen.height;
			base.OnRectTransformDimensionsChange();
		}
	}
