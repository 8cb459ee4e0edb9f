/*
 * Controls a full-screen colour overlay. It uses the SpriteRenderer when one is present and the UI
 * Image otherwise. Fade tweens toward a colour and turns click blocking on when _blocking allows
 * it. FadeOut tweens to the Clarify form of _fullColor and turns blocking off at the end. Every
 * tween shares one id, so a new fade kills the one already running.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AppOverlay : KTBehavior {

	Image _ren;
	SpriteRenderer _spriteRen;
	[HideInInspector] public float _fadeTime = .5f;
	public Color _fullColor;
	string _tag;
	bool _blocking = true;

	public void Init(Color fullColor, bool blocking = true) {
		_tag = StringUtils.MakeTag("AppOverlay");
		_ren = GetComponent<Image>();
		_spriteRen = GetComponent<SpriteRenderer>();
		_fullColor = fullColor;
		if ( _spriteRen != null ) {
			_spriteRen.color = _fullColor;
		} else {
			_ren.color = _fullColor;
		}
		Blocking(false);
	}

	public void Fade(Color c, float time) {
		DOTween.Kill(_tag);
		Blocking(_blocking);
		_fullColor = c;
		if ( _spriteRen != null ) {
			_spriteRen.DOColor(c, time).SetId(_tag);
		} else {
			_ren.DOColor(c, time).SetId(_tag);
		}
	}

	public void Fade(float time) {
		Fade(_fullColor, time);
	}

	public void Fade(Color c) {
		Fade(c, _fadeTime);
	}

	public void Fade() {
		Fade(_fullColor, _fadeTime);
	}

	public void TurnBlocking(bool capable) {
		_blocking = capable;
	}

	public void Blocking(bool state = false) {
		// Blocking changes only the Image's raycastTarget, so with a SpriteRenderer nothing is
		// blocked or unblocked.
		if ( _spriteRen == null ) _ren.raycastTarget = state;
	}

	public void FadeOut(float time) {
		DOTween.Kill(_tag);
		Color c = _fullColor.Clarify();
		// A time of zero applies the colour and unblocks at once, with no tween.
		if ( time == 0 ) {
			if ( _spriteRen != null ) {
				_spriteRen.color = c;
			} else {
				_ren.color = c;
			}
			Blocking(false);
		} else {
			if ( _spriteRen != null ) {
				_spriteRen.DOColor(c, time).SetId(_tag).OnComplete(() => Blocking(false));
			} else {
				_ren.DOColor(c, time).SetId(_tag).OnComplete(() => Blocking(false));
			}
		}
	}

	public void FadeOut() {
		FadeOut(_fadeTime);
	}
}
