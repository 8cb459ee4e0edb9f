/*
 * Drives one platform: it finds its sprite, body collider and stick-point collider, wobbles
 * non-static platforms when the frog lands, and can glide them back and forth. Init must run
 * before the other methods, since they use the references and tag it sets; Start calls it itself
 * when _isSelfInitializing is set, using the game view's incremented platform count. Static
 * platforms are added to the model's built objects and skip naming, flipping, wobble and collider
 * changes.
 */
using UnityEngine;
using DG.Tweening;

namespace FrogJump
{
	public class PlatformBehavior : KTBehavior
	{
		[HideInInspector]
		public SpriteRenderer _sprite;
		[HideInInspector]
		public Collider2D _collider;
		[HideInInspector]
		public Collider2D _stickPointCollider;

		[HideInInspector]
		public bool _isSunken;
		public bool _isSinking;

		public Ease[] _easesToUse;
		public bool _isStatic;

		private Vector2 _range;
		private float _moveTime;
		private float _shakingStartY;
		public bool _isSelfInitializing;
		private string _tag;
		private bool _toLeft = true;
		// Use this for initialization
		void Start()
		{
			if (_isSelfInitializing)
			{
				SingletonKTBehavior<FJGameView>.instance._platformCount++;
				Init(SingletonKTBehavior<FJGameView>.instance._platformCount);
			}
		}

		public virtual void Init(int ndx)
		{
			_tag = Routines.GetTag(this, "pb");
			_stickPointCollider = transform.Find("StickPoint").GetComponent<Collider2D>();
			_sprite = transform.Find("Platform").GetComponent<SpriteRenderer>();
			_collider = _sprite.gameObject.GetComponent<Collider2D>();
			if (_isStatic)
			{
				SingletonKTBehavior<FJGameModel>.instance._builtObjects.Add(gameObject);
				return;
			}
			gameObject.name += "_" + ndx;
			_sprite.flipX = Random.value > 0.5f ? true : false;
			_shakingStartY = transform.position.y;
		}

		public virtual void OnFrogLanded()
		{
			if (_isStatic) return;
			// Five tweens run one after another because each is delayed by i*0.1 s. The offset
			// halves and flips sign each pass: -0.025, +0.0125, -0.00625, +0.003125, -0.0015625
			// around _shakingStartY.
			float pam1 = -0.025f;
			float time = 0.1f;
			float factor = -0.5f;
			int count = 5;
			for(int i=0; i<count; i++)
			{
				transform.DOMoveY(_shakingStartY+pam1, time).SetEase(Ease.InOutSine).SetDelay(i*time).SetId(_tag);
				pam1 *= factor;
				if (i == count-1)
				{
					pam1 = 0;
				}
			}
		}

		public void StartMoving(float minimumX, float time)
		{
			_moveTime = time;
			// The glide runs from halfway between the current x and minimumX up to the current x.
			// For example, x=4 and minimumX=0 give (2,4), and the first leg goes to 2.
			float range = transform.position.x-minimumX;
			_range = new Vector2(transform.position.x-(range*0.5f),transform.position.x);
			Move();
		}

		void Move()
		{
			Ease ease = _easesToUse[Random.Range(0,_easesToUse.Length)];
			float side = _toLeft? _range.x: _range.y;
			// OnComplete calls Move again, so the glide repeats indefinitely between the two ends.
			// Each leg picks a random ease from _easesToUse.
			transform.DOMoveX(side, _moveTime).SetEase(ease).SetId(_tag).OnComplete(Move);
			_toLeft = !_toLeft;
		}

		public virtual void UpdateForFrogPosition(bool enabled)
		{
			if (_isStatic)
				return;
			_collider.enabled = enabled;
			_stickPointCollider.enabled = enabled;
		}
	}
}
