using System.Collections.Generic;
using DG.Tweening;
using MEC;
using Shop;
using UnityEngine;

/// <summary>
/// A product's box in the shop's accordion. The focused box spins its Model slowly; the others
/// turn back to face front.
/// </summary>
public class GameBoxManager : Accordion3DObject
{
	public IAPProduct _product;
	public float _spinSpeed = 30f;

	protected Transform _model;
	string _onFocusTag;
	bool _isFocused;

	/// <summary>
	/// parms[0] is the IAPProduct the box sells.
	/// </summary>
	public override void Init(params object[] parms)
	{
		_product = (IAPProduct)parms[0];
		_onFocusTag = Routines.GetTag(this, "gbmft");
		_model = transform.Find("Model");
	}

	public override void OnFocused(bool willBeFocused)
	{
		// Repeat calls are ignored, so the spin is never started twice.
		if (willBeFocused == _isFocused)
		{
			return;
		}

		Routines.Kill(_onFocusTag);
		if (willBeFocused)
		{
			SoundLibrary.instance.PlaySound(new SoundParams("ItemFocusTick", 0.04f));
			Timing.RunCoroutine(SpinRoutine(), _onFocusTag);
		}
		else
		{
			_model.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.OutCubic).SetId(_onFocusTag);
		}
		_isFocused = willBeFocused;
	}

	IEnumerator<float> SpinRoutine()
	{
		while (true)
		{
			_model.localEulerAngles += new Vector3(0, Time.deltaTime * _spinSpeed, 0);
			yield return float.NegativeInfinity;
		}
	}

	public override string GetName()
	{
		return _product._id;
	}
}
