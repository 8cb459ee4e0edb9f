/*
 * Power-arrow animation that passes the charge percent to LerpedAnimation and adds a pulsing scale
 * while the charge is full. In auto-jump mode the arrow is tinted _autoJumpColor and always drawn
 * at full, without a pulse. Init records the starting x scale that StopBulge restores uniformly.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using DG.Tweening;

public class PowerArrowAnimator : LerpedAnimation
{
	public float _bulgeAmount = 1.2f;
	public float _bulgeTime = 0.5f;
	private float _startScale;
	private bool _wasBulging;
	public Color _autoJumpColor;
	public bool _isAutoJump;
	private string _tag;

	public override void Init()
	{
		_tag = Routines.GetTag(this,"powrarrow");
		_startScale = transform.localScale.x;
		base.Init();
	}

	public void Show(bool state, bool autoJump)
	{
		_isAutoJump = autoJump;
		_renderer.color = autoJump? _autoJumpColor: Color.white;
		StopBulge();
		Show(state);
	}

	private void StopBulge()
	{
		Routines.Kill(_tag);
		transform.localScale = Vector3.one*_startScale;
	}

	private IEnumerator<float> Bulge()
	{
		// Each cycle grows to _bulgeAmount times the start scale and back, each half taking
		// _bulgeTime; 1.2 and 0.5 s give a one-second pulse.
		while(true)
		{
			transform.DOScale(_startScale*_bulgeAmount, _bulgeTime).SetEase(Ease.InOutQuad).SetId(_tag);
			yield return Timing.WaitForSeconds(_bulgeTime);
			transform.DOScale(_startScale, _bulgeTime).SetEase(Ease.InOutQuad).SetId(_tag);
			yield return Timing.WaitForSeconds(_bulgeTime);
		}
	}

	public override void UpdateState(float percent)
	{
		if (_isAutoJump)
		{
			base.UpdateState(1);
			return;
		}
		// _wasBulging makes the pulse start once when the percent reaches exactly 1 and stop once
		// when it drops below.
		if (percent == 1 && !_wasBulging)
		{
			StopBulge();
			Timing.RunCoroutine(Bulge(), _tag);
			_wasBulging = true;
		}
		else if (percent < 1 && _wasBulging)
		{
			StopBulge();
			_wasBulging = false;
		}
		base.UpdateState(percent);
	}
}
