/*
 * At `Start`, sets the `CarGlass` child's aspect ratio to the pixel width over height covered by
 * this `RectTransform`'s anchors.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MoonRider {
public class AdjustGlassForScreenRatio : KTBehavior {

	// Use this for initialization
	public void Start () {
		Init();
	}
	
	void Init() {
		var car = GetComponent<RectTransform>();
		var glass = transform.Find("CarGlass").GetComponent<AspectRatioFitter>();
		// For example, anchors 0.2–0.8 on a 1000-pixel-wide screen give 600 pixels.
		var carWidth = Screen.width * (car.anchorMax.x - car.anchorMin.x);
		var carHeight = Screen.height * (car.anchorMax.y - car.anchorMin.y);
		print(Screen.width);
		print(Screen.height);
		glass.aspectRatio = carWidth / carHeight;
	}
}
}
