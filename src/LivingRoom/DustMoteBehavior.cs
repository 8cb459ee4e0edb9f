using DG.Tweening;
using UnityEngine;

namespace LivingRoom
{
	/// <summary>
	/// A dust mote on a cartridge's mote area. Its life is drawn from _lifeRange; each hit takes
	/// damage off it, and when none is left it is marked dead and shrinks away.
	/// </summary>
	public class DustMoteBehavior : KTBehavior
	{
		public MinMax _lifeRange = new MinMax(1, 3);
		[HideInInspector] public Vector2 _mousePosition;
		[HideInInspector] public Renderer _moteRenderer;
		[HideInInspector] public bool _isDead;

		private int _life;
		private string _tag;

		public void Init()
		{
			_tag = Routines.GetTag(this, "mote");
			_moteRenderer = GetComponent<Renderer>();
			_life = Mathf.RoundToInt(_lifeRange.GetRandom());
		}

		public void Hit(int damage)
		{
			_life -= damage;
			if (_life > 0 || _isDead)
			{
				return;
			}

			_isDead = true;
			transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack).SetId(_tag)
				.OnComplete(() => Destroy(gameObject));
		}
	}
}
