/*
 * Drives a stack of moon sprites as brightness layers. AddPower raises a target; each
 * UpdateMoonCrossfade eases the current power toward it, decays the target, publishes the value to
 * the game model and sets layer alphas through GoToPower. OnMoonDie and OnMoonRespawn tween every
 * layer's alpha, and GoToPower does nothing while dead.
 */
using UnityEngine;
using DG.Tweening;

namespace MoonRider
{
	public class MoonCrossfade : SingletonKTBehavior<MoonCrossfade>
	{
		public SpriteRenderer[] _moonSprites;
		private float _targetPower;
		private float _currPower;
		private float _powerFade = .2f;
		private float _lerpUpAmount = .05f;
		private float _lerpDownAmount = .025f;
		private bool _isDead;
		private string _tag;


		public void Init()
		{
			_tag = Routines.GetTag(this, "mocr");
			_targetPower = 0f;
			_currPower = 0f;
			// Layers get consecutive sorting orders starting from the first sprite's order, so
			// later entries draw on top.
			int startSort = _moonSprites[0].sortingOrder;
			for (int i = 0; i < _moonSprites.Length; i ++)
			{
				_moonSprites[i].sortingOrder = startSort + i;
			}
		}

		public void AddPower(float percent)
		{
			_targetPower = Mathf.Clamp01(_targetPower + percent);
		}

		public void UpdateMoonCrossfade()
		{
			// Rising uses the faster .05 step and falling the slower .025. The target decays by
			// 0.2 per second, so without more power it reaches zero within five seconds.
			float lerpAmount = _targetPower < _currPower ? _lerpDownAmount : _lerpUpAmount;
			_currPower = Mathf.Lerp(_currPower, _targetPower, lerpAmount);
			_targetPower = Mathf.Clamp01(_targetPower - Time.deltaTime * _powerFade);
			MRGameModel.instance._moonBrightness = _currPower;
			GoToPower(_currPower);
		}

		void FadeAllTo(float alpha)
		{
			Color c = Color.white;
			c.a = alpha;
			for (int i = 0; i < _moonSprites.Length; i ++)
			{
				_moonSprites[i].DOColor(c, 1f).SetId(_tag);
			}
		}

		public void OnMoonDie()
		{
			_isDead = true;
			FadeAllTo(0f);
		}

		public void OnMoonRespawn()
		{
			_isDead = false;
			FadeAllTo(1f);
		}

		public void GoToPower(float percent)
		{
			if (_isDead)
			{
				return;
			}
			
			// The first sprite is left untouched here, and each later sprite owns an equal slice
			// of 0..1. Example: with four sprites each slice is a third wide, and power 0.5 leaves
			// sprite 1 opaque, sprite 2 at alpha 0.5 and sprite 3 transparent.
			float phaseSize = 1f / (_moonSprites.Length - 1);
			for (int i = 0; i < _moonSprites.Length - 1; i ++)
			{
				SpriteRenderer moonSprite = _moonSprites[i + 1];
				
				Color c = moonSprite.color;
				float phaseStart = i * phaseSize;
				float phaseEnd = phaseStart + phaseSize;
				if (percent < phaseStart)
				{
					c.a = 0f;
				}
				else if (percent > phaseEnd)
				{
					c.a = 1f;
				}
				else
				{
					float percentOfPhase = (percent - phaseStart) / phaseSize;
					c.a = percentOfPhase;
				}
				moonSprite.color = c;
			}
		}
	}
}
