using DG.Tweening;
using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// Drops the title in from above to where it is placed.
	/// </summary>
	public class DinoTitleDrop : KTBehavior
	{
		public float _dropHeight = 5f;
		public float _seconds = 1f;

		public void Init()
		{
			Vector3 placed = transform.position;
			transform.position = placed + Vector3.up * _dropHeight;
			transform.DOMove(placed, _seconds).SetEase(Ease.OutBack).SetId(Routines.GetTag(this, "dtd"));
		}
	}
}
