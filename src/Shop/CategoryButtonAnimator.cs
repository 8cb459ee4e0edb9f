using DG.Tweening;
using Shop;
using UnityEngine;

/// <summary>
/// Flips the category button over to show the icon of the category being shopped: the child
/// named after that ProductCategory is shown and the other category icons hidden. _animating is true for the
/// whole flip.
/// </summary>
public class CategoryButtonAnimator : SingletonKTBehavior<CategoryButtonAnimator>
{
	public float _flipTime = 0.5f;
	[HideInInspector] public bool _animating;

	string _tag;

	public void AnimateTo(ProductCategory cat)
	{
		if (_tag == null)
		{
			_tag = Routines.GetTag(this, "cabu");
		}
		Routines.Kill(_tag);
		_animating = true;

		// Edge-on halfway through, which is when the icons swap.
		transform.DOLocalRotate(new Vector3(0, 90, 0), _flipTime * 0.5f).SetEase(Ease.InCubic).SetId(_tag).OnComplete(() => {
			foreach (Transform icon in transform)
			{
				if (System.Enum.IsDefined(typeof(ProductCategory), icon.name))
				{
					icon.gameObject.SetActive(icon.name == cat.ToString());
				}
			}
			transform.DOLocalRotate(Vector3.zero, _flipTime * 0.5f).SetEase(Ease.OutBack).SetId(_tag).OnComplete(() => {
				_animating = false;
			});
		});
	}
}
