/*
 * Each egg slot starts at zero scale. Show pops it to full size and, after one second, fades its
 * tint to white over two seconds. Repeat calls do nothing, and both tweens carry the slot's
 * routine tag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CartonEgg : KTBehavior
{
	string _tag;
	RectTransform _eggImage;

	bool _showing;

	public void Init()
	{
		_tag = Routines.GetTag(this, "careg");
		_eggImage = transform.Find("EggImage").GetComponent<RectTransform>();
		_eggImage.localScale = Vector3.zero;
	}

	public void Show(Color c)
	{
		if (_showing)
		{
			return;
		}
		_showing = true;
		Image img =  _eggImage.GetComponent<Image>();
		img.color = c;
		_eggImage.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetId(_tag);
		img.DOColor(Color.white, 2f).SetDelay(1f).SetId(_tag);
	}
}
