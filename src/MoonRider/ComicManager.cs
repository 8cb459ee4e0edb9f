/*
 * Lays out the child comic panels in a column sized to the main camera's view. `PlayRoutine` then
 * pans a separate comic camera through the panels. For each one it fades the panel's Screen sprite
 * out, starts its animator and fades the screen back in. `Init` must run before `PlayRoutine` and
 * `Kill`. It freezes every panel and starts a per-frame tap check that reports a skip to
 * `MRGameController` once. `Kill` stops the tagged routines, tweens and sound. It then fades the
 * overlay in, destroys the panels behind it and fades the overlay out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using DG.Tweening;

namespace MoonRider {
public class ComicManager : SingletonKTBehavior<ComicManager> {
	readonly float _sec = 0.75f;
	string _tag;
	List<Animator> _comicPanels;
	List<Vector3> _comicPositions;
	List<SpriteRenderer> _screens;
	Camera _comicCamera;
	public SpriteRenderer _boundsSprite;
	bool _dead;
	PlayingSound _comicSound;


	public AppOverlay _skipOverlay;
	// Use this for initialization
	public void Init () {
		_skipOverlay.Init(Color.black, true);
		_skipOverlay.FadeOut(0f);
		_tag = Routines.GetTag(this, "comman");
		_comicPanels = new List<Animator>();
		_screens = new List<SpriteRenderer>();
		for (var i=0; i<transform.childCount; i++) {
			var comicPanel = transform.GetChild(i).GetComponent<Animator>();
			// Speed 0 holds each panel on its first frame until `PlayRoutine` sets a playing
			// speed.
			comicPanel.speed = 0f;
			_comicPanels.Add(comicPanel);
			var screen = comicPanel.transform.Find("Screen").GetComponent<SpriteRenderer>();
			screen.enabled = true;
			_screens.Add(screen);
		}
		_comicCamera = GameObject.Find("ComicCamera").GetComponent<Camera>();

		var r = CameraUtils.OrthographicBounds(MRVO.instance._mainCamera).extents * 2f;

		var h = _boundsSprite.bounds.extents * 2f;

		var xsc = r.x / h.x;
		var ysc = r.y / h.y;

		// The smaller ratio fits the panel within the view on both axes, then a 5% margin is taken
		// off. For example, view 10×6 and bounds 4×2 give ratios 2.5 and 3, so the scale is 2.5 ×
		// 0.95 = 2.375.
		var sc = xsc < ysc ? xsc : ysc;
		sc *= 0.95f;

		foreach (var panel in _comicPanels) {
			panel.transform.localScale *= sc;
		}

		h *= sc;
		// Panels stack downward with a 0.05 gap, the first at the top. For example, 3 panels with
		// a step of 2 sit at y 4, 2 and 0.
		float YY = h.y + 0.05f;
		float pos = ((_comicPanels.Count - 1) * YY);
		_comicPositions = new List<Vector3>();
		for (var i=0; i<_comicPanels.Count; i++) {
			var tt = _comicPanels[i].transform;
			var loc = Vector3.zero;
			loc.y = pos;
			_comicPositions.Add(loc);
			pos -= YY;
			tt.localPosition = loc;
		}

		var camPos = _comicCamera.transform.position;
		// The comic camera starts lined up with the first panel.
		camPos.y = _comicPanels[0].transform.position.y;
		_comicCamera.transform.position = camPos;

		Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
	}

	public IEnumerator<float> Kill() {
		// We can't tap now. 
		Routines.Kill(_tag);
		if (_comicSound != null) {
			_comicSound.Kill();
		}
		_skipOverlay.Fade();
		// Panels are destroyed only after the overlay's fade time has passed, so the removal
		// happens behind it.
		yield return Timing.WaitForSeconds(_skipOverlay._fadeTime);
		for (var i=_comicPanels.Count - 1; i>=0; i--) {
			Object.Destroy(_comicPanels[i].gameObject);
		}
		_skipOverlay.FadeOut();
		yield return Timing.WaitForSeconds(_skipOverlay._fadeTime);
	}

	public void OnEveryFrame() {
		if (Routines.TapScreen() && !_dead) {
			_dead = true;
			MRGameController.instance.TappedScreenDuringComicIntro();
		}
	}


	public IEnumerator<float> PlayRoutine() {
		_comicSound = SoundLibrary.instance.PlaySound(new SoundParams(1f/_sec, 1f, "mr_comicSound"));
		for (var i=0; i<_comicPanels.Count; i++) {
			var anim = _comicPanels[i];
			var pos = anim.transform.position;
			var screen = _screens[i];
			// The second-to-last panel's screen returns to black instead of its own color.
			var screenColor = i == _comicPanels.Count - 2 ? Color.black : screen.color;
			var screenFadeOutDelay = i == 0 ? 0 : 2.5f;
			// All waits are multiples of `_sec`: the first panel starts animating after 2.5 units,
			// later panels after 4.5.
			var firstDelay = i == 0 ? 2.5f : 4.5f;
			_comicCamera.transform.DOMoveY(pos.y, 3f * _sec).SetEase(Ease.InOutCubic).SetId(_tag);
			screen.DOColor(ColorUtils.Clarify(screenColor), 2f * _sec).SetDelay(screenFadeOutDelay * _sec).SetId(_tag);
			yield return Timing.WaitForSeconds(firstDelay * _sec);
			// Playing at 1/`_sec` (about 1.33) keeps the animation in step with the `_sec`-scaled
			// waits.
			anim.speed = 1f * (1f/_sec);
			if (i < _comicPanels.Count - 1) {
				yield return Timing.WaitForSeconds(2f * _sec);
				screen.DOColor(screenColor, 2f * _sec).SetId(_tag);
			} else {
				// On the last panel, the whole group scales up, and completion without a skip is
				// reported to `MRGameController`.
				transform.DOScale(2f, 10f * _sec).SetEase(Ease.InCubic).SetId(_tag);
				MRGameController.instance.CompletedWatchingComicIntroWithoutSkipping();
				yield return Timing.WaitForSeconds(3f * _sec);
			}
		}
		// Setting `_dead` at the end means taps after the sequence no longer report a skip.
		_dead = true;

	}
}
}
