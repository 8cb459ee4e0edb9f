using UnityEngine;
using DG.Tweening;

/// <summary>
/// Manages the tutorial UI.
/// </summary>
public class TutorialManager : SingletonKTBehavior<TutorialManager>
{
	private float		_showY;		// How far down in the y position to show the tip.
	private float		_hideY;		// How far up this is when hidden.
	private bool		_showing;	// If the tip is showing.
	private KTLocalize	_text;		// What text to show.
	private string		_tag;		// Used to kill tweens.
	private float		_tick	= 0.5f;	// How long to show and hide.

	/// <summary>
	/// Init this instance. Get positions.
	/// </summary>
	public void
	Init()
	{
		_tag	= Routines.GetTag(this, "tutorialmanager");
		_showY	= transform.localPosition.y;
		// Hidden position is three half-heights below the shown one, enough to move the tip fully
		// out of view.
		_hideY	= _showY - GetComponent<Renderer>().bounds.extents.y * 3;
		transform.localPosition	= new Vector3(transform.localPosition.x, _hideY, transform.localPosition.z);
		_text	= transform.Find("TextMeshPro").GetComponent<KTLocalize>();
		PixelDropShadow ps	= transform.Find("CardShadow").GetComponent<PixelDropShadow>();
		ps.Init();
		ps.SetUpdating(true);
	}
	/// <summary>
	/// Changes the text.
	/// </summary>
	private void
	ChangeText(string newKey)
	{
		_text.ChangeKeyAndUpdate(newKey, false);
	}
	/// <summary>
	/// Shows the text.
	/// If the text is already showing, set a delay at the end point, so that when it reshows, it stays visible a little bit longer.
	/// If it's not showing already, jusst changed it's text.
	/// </summary>
	public void
	ShowText(string key)
	{
		// Kills any running show or hide first so two moves never fight over the position.
		DOTween.Kill(_tag);
		float	delay	= 0;
		if (_showing)
		{
			// When already shown, the tip first slides out, swaps text on arrival, then the show
			// tween waits that same _tick before sliding back in.
			delay	+= _tick;
			transform.DOLocalMoveY(_hideY, _tick).SetEase(Ease.InBack).SetId(_tag).OnComplete(()=>
			{
				ChangeText(key);
			});
		}
		else
		{
			ChangeText(key);
		}
		// Set at once, even though the tip is still moving in, so a quick second call takes the
		// hide-then-show path.
		_showing	= true;
		transform.DOLocalMoveY(_showY, _tick).SetEase(Ease.OutBack).SetId(_tag).SetDelay(delay);
	}
	/// <summary>
	/// Called when the text is HIDDEN.
	/// </summary>
	private void
	IsHidden()
	{
		_showing	= false;
	}
	///<summary> Hide this instance. </summary>
	public void
	Hide()
	{
		DOTween.Kill(_tag);
		// _showing is only cleared once the hide finishes; a ShowText during the hide kills it and
		// leaves _showing true.
		transform.DOLocalMoveY(_hideY, _tick).SetEase(Ease.InBack).SetId(_tag).OnComplete(IsHidden);
	}
}
