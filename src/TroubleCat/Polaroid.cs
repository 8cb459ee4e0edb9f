/*
 * Tints the photo's back Image a random light gray, between 90% and 100% of white, and then
 * restores alpha to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TroubleCat {
	public class Polaroid : KTBehavior
{
	private Image _photoBack;
	private float _backGrayRange = 0.1f;

	public void Init(PolaroidData data)
	{
		// BACK IMAGE:
		_photoBack = GetComponent<Image>();

		Color c = Color.white * (Random.value * _backGrayRange + (1 - _backGrayRange));
		c.a = 1.0f;
		_photoBack.color = c;
	}
}
}
