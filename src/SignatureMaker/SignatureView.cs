/*
 * Lays out and animates the signature-drawing screen. It sizes the pixel canvas against the camera
 * bounds and the tops of the alphabet and palette windows, then moves the canvas between full,
 * draw and text layouts by tweening its scale and world Y. Init must run before anything else: it
 * finds the canvas, windows, buttons and tutorial hands, precomputes the three scale and Y pairs,
 * and starts the background music. Tutorial helpers reveal the buttons one at a time and loop a
 * drag-hand animation under their own coroutine tag. Canvas input is off while a layout tween runs
 * and comes back on when the move finishes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MEC;

namespace SignatureMaker
{
	public class SignatureView : SingletonKTBehavior<SignatureView>
	{
		/// <summary>
		/// Starts at -1 because ShowNextTutorialButton increments before reading, so the first call
		/// reveals button 0.
		/// </summary>
		public int _tutorialButtonNdx = -1;

		PixelCanvas _pixelCanvas;
		AlphabetGridMaker _alphabetWindow;
		FitPaletteOnScreen _paletteWindow;
		Camera _cam;
		Bounds _bounds;
		CanvasImageAnimation _tapBottomHand;
		CanvasImageAnimation _dragHand;
		string _handTag;

		/// <summary>
		/// Filled in Init; each pair is the canvas scale and world Y for one layout mode.
		/// </summary>
		float _textScale = 0;
		float _textY = 0;
		float _drawScale = 0;
		float _drawY = 0;
		float _fullScale = 0;
		float _fullY = 0;

		// cross cutting
		string _tag;
		public List<SignatureMakerButton> _buttons;

		public void Init()
		{
			_pixelCanvas = GameObject.Find("PixelCanvas").GetComponent<PixelCanvas>();
			_pixelCanvas.Init();

			_alphabetWindow = GameObject.Find("AlphabetWindow").GetComponent<AlphabetGridMaker>();
			_alphabetWindow.Init(Camera.main);

			_paletteWindow = GameObject.Find("PaletteWindow").GetComponent<FitPaletteOnScreen>();
			_paletteWindow.Init(Camera.main);

			_tag = Routines.GetTag(this, "sigview");
			_handTag = Routines.GetTag(this, "sighand");
			_cam = Camera.main;
			_bounds = _cam.OrthographicBounds();

			_alphabetWindow.Show(true, true);
			_paletteWindow.Show(true, true);

			RectTransform backOfTapButton = GameObject.Find("BottomOfUIButton").GetComponent<RectTransform>();

			// Determine the size and location of the pixel canvas
			Transform canvasTx = _pixelCanvas.transform;
			Renderer renderer = _pixelCanvas._renderer;
			var canvasWorldWidth = renderer.bounds.extents.x * 2;

			var screenWidth = _bounds.extents.x * 2;
			var alphWindowMaxY = _alphabetWindow._topOfWindowY;
			var paletWindowMaxY = _paletteWindow._topOfWindowY;
			// currMinY, the Y of the first world corner of BottomOfUIButton, is the upper limit
			// for every layout below.
			var currMinY = CameraUtils.GetWorldCorners(backOfTapButton)[0].y;

			// Full mode fills 92.5% of the screen width and is centred between currMinY and the
			// screen bottom; a 10-unit screen and a 4-unit canvas give 2.5 × 0.925 = 2.3125.
			_fullScale = (screenWidth / canvasWorldWidth) * 0.925f;
			_fullY = ((currMinY + _bounds.min.y) * 0.5f);
			canvasTx.localScale = Vector3.one * _fullScale;
			var canvasHei = renderer.bounds.extents.y * 2;

			// drawModeHei, the gap above the alphabet window, sets the text-mode scale, which is
			// capped at _fullScale and centred in that gap.
			var drawModeHei = (currMinY - alphWindowMaxY);
			_textScale = drawModeHei / canvasHei;
			if(_textScale > _fullScale)
			{
				_textScale = _fullScale;
			}
			_textY = ((currMinY + alphWindowMaxY) * 0.5f);

			// textModeHei, the gap above the palette window, sets the draw-mode scale in the same
			// way.
			var textModeHei = (currMinY - paletWindowMaxY);

			_drawScale = textModeHei / canvasHei;
			if(_drawScale > _fullScale)
			{
				_drawScale = _fullScale;
			}
			_drawY = ((currMinY + paletWindowMaxY) * 0.5f);

			_buttons = new List<SignatureMakerButton>();
			RectTransform canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
			// Every direct child of Canvas whose name contains "Button" is taken as a
			// SignatureMakerButton, in hierarchy order, and that order sets the tutorial reveal
			// order.
			for(int i = 0; i < canvas.childCount; i++)
			{
				Transform ch = canvas.GetChild(i);
				if(!ch.name.Contains("Button")) continue;
				var scr = ch.GetComponent<SignatureMakerButton>();
				_buttons.Add(scr);
				scr.Init();
			}

			// Starts in the full layout with drawing enabled.
			EnterFullScreenMode(true);
			EnableCanvasDrawing(true);

			_tapBottomHand = GameObject.Find("TapHand").GetComponent<CanvasImageAnimation>();
			_dragHand = GameObject.Find("DragHand").GetComponent<CanvasImageAnimation>();
			_tapBottomHand.Init("tapbotHa");
			_dragHand.Init("dragha");
			_tapBottomHand.Show(false);
			_dragHand.Show(false);

			SoundParams soundParams = new SoundParams("DinoDrums", 0, 0.5f, -1);
			soundParams._isMusic = true;
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(soundParams);
		}

		public void AllowPixelCanvasInput(bool state)
		{
			_pixelCanvas._allowInput = state;
		}

		public void ShowAllButtons(bool state, bool immediately)
		{
			for(int i = 0; i < _buttons.Count; i++)
			{
				var butt = _buttons[i];
				butt.Reveal(state, immediately);
			}
		}

		public void ShowBottomTap(bool show)
		{
			_tapBottomHand.Show(show);
			if(show) 
			{
				_tapBottomHand.Play();
			}
		}

		public void ShowDragHand(bool show)
		{
			// Any running drag loop is killed before a new one starts or before the hand is
			// hidden.
			Routines.Kill(_handTag);
			if(show)
			{
				Timing.RunCoroutine(DragHandRoutine(), _handTag);
			}
			else
			{
				_dragHand.Show(false);
			}
		}

		IEnumerator<float> DragHandRoutine()
		{
			var rt = _dragHand.GetComponent<RectTransform>();
			var dragDist = 15f;
			// Each 5-second cycle: appear at (30, 15), pause 1 s, slide to (-30, -15) over 2 s,
			// play the animation reversed for 1 s, then stay hidden for 1 s; it repeats until its
			// tag is killed.
			while(true)
			{
				// set top
				_dragHand.Show(true);
				_dragHand._loops = 1;
				_dragHand._reverse = false;
				_dragHand.Play();
				rt.anchoredPosition = new Vector2(dragDist * 2, dragDist);

				// delay at top
				yield return Timing.WaitForSeconds(1);

				rt.DOAnchorPos(new Vector2(-dragDist * 2, -dragDist), 2).SetId(_handTag).SetEase(Ease.InOutQuad);
				// hold at bot
				yield return Timing.WaitForSeconds(2);
				_dragHand._reverse = true;
				_dragHand._loops = 1;
				_dragHand.Play();
				yield return Timing.WaitForSeconds(1);
				_dragHand.Show(false);
				yield return Timing.WaitForSeconds(1);
			}
		}

		public void PlaySoundForButton(string buttonName)
		{
			var snd = "buttonHit";
			// ZoomButton gets its own sound; every other button plays buttonHit.
			if(buttonName == "ZoomButton")
			{
				snd = "zoomIn2";
			}
			SingletonKTBehavior<SoundLibrary>.instance.PlaySound(snd, 0.05f);
		}

		public string ShowNextTutorialButton()
		{
			_tutorialButtonNdx++;
			// Returns an empty string once every button has been revealed, and the index keeps
			// climbing on later calls.
			if(_tutorialButtonNdx >= _buttons.Count)
			{
				return string.Empty;
			}
			var butt = _buttons[_tutorialButtonNdx];
			butt.Reveal(true, false);
			return butt.gameObject.name;
		}

		public void EnableCanvasDrawing(bool state)
		{
			_pixelCanvas._allowInput = state;
			if(state)
			{
				// Turning drawing on also re-runs InitForInput on the canvas.
				_pixelCanvas.InitForInput();
			}
		}

		// Immediate force of a state.
		public void ForceState(PixelCanvasState state)
		{
			var bgTexture = SingletonKTBehavior<SignatureModel>.instance.GetBackground(state.bgName);
			_pixelCanvas.SetState(state, bgTexture);
		}

		public void SwapBG(Texture2D bg)
		{
			_pixelCanvas.SetBG(bg);
		}

		void TweenPixelCanvasTo(float size, float y, bool immediate)
		{
			// Input stays off during the tween and is turned back on only when the Y move
			// completes, 1.5 s later, or straight away when immediate.
			_pixelCanvas._allowInput = false;
			var dur = immediate ? 0 : 1;

			// Kills the earlier layout tweens, and with them their input-enabling callback, so a
			// mode switch mid-tween starts cleanly.
			DOTween.Kill(_tag);
			_pixelCanvas.transform.DOScale(size, dur).SetEase(Ease.OutCubic).SetId(_tag);
			_pixelCanvas.transform.DOMoveY(y, dur * 1.5f).SetEase(Ease.OutCubic).SetId(_tag).OnComplete(() => {
				EnableCanvasDrawing(true);
			});
		}

		public void EnterFullScreenMode(bool immediate = false)
		{
			_alphabetWindow.Show(false, immediate);
			_paletteWindow.Show(false, immediate);
			TweenPixelCanvasTo(_fullScale, _fullY, immediate);
		}

		public void EnterDrawMode(bool immediate = false)
		{
			_alphabetWindow.Show(false, immediate);
			_paletteWindow.Show(true, immediate);
			TweenPixelCanvasTo(_drawScale, _drawY, immediate);
		}

		public void EnterTextMode(bool immediate = false)
		{
			_alphabetWindow.Show(true, immediate);
			_paletteWindow.Show(false, immediate);
			TweenPixelCanvasTo(_textScale, _textY, immediate);
		}
	}
}
