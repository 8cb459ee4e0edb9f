/*
 * Shows the cat's speech in a bubble that grows to fit each message and reveals the text one
 * character at a time. Messages go into a queue. The first caller runs the display routine, which
 * shows queued messages in order, holds each one for a second after it is revealed, and shrinks
 * the bubble once the queue is empty. All tweens and routines share one tag, so StopSpeaking can
 * end them together. Init must run first to pick the phone or tablet container and find its parts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using MEC;
using Shop;
using LivingRoom;

/*
 * TalkBubble
 * 
 * Displays the message that the cat wants to say.
 */

public class TalkBubble : KTBehavior
{
	 private KTLocalize _localizer;
	private TextMeshProUGUI _text;
	private RectTransform _container;
	private Transform _textTransform;
	private RectTransform _bubbleAreaRT;
	private RectTransform _bubbleSpriteRT;
	private CanvasGroup _canvasGroup;

	public bool _isAnimating;

	private List<string> _messageQueue;
	private string _textTag;

	public float _speed = 0.5f;
	/// <summary>
	/// Never read by the code shown here.
	/// </summary>
	public int _charSpread = 10;

	private Vector2 _tinySize;

	public void Init()
	{
		Canvas canvas = this.GetComponent<Canvas>();
		canvas.worldCamera = ModuleModel.instance._uiCamera;

		_textTag = Routines.GetTag(this, "tkbte");
		_messageQueue = new List<string>();

		bool isPhone = ShopModel.instance._deviceMode == ShopDeviceMode.PHONE;
		string containerPath = isPhone ? "PhoneContainer" : "TabletContainer";

		_container = transform.Find(containerPath).GetComponent<RectTransform>();
		_canvasGroup = _container.GetComponent<CanvasGroup>();
		_bubbleAreaRT = _container.Find("BubbleArea").GetComponent<RectTransform>();
		_bubbleSpriteRT = _container.Find("BubbleSprite").GetComponent<RectTransform>();
		_textTransform = _container.Find("TextArea").Find("Text");
		_text = _textTransform.GetComponent<TextMeshProUGUI>();
		_localizer = _text.GetComponent<KTLocalize>();

		// The collapsed bubble size, derived from 8x8 and the sprite's rect, is the start and end
		// size of every showing.
		_tinySize = TransformUtils.GetSizeDelta(new Vector2(8, 8), _bubbleSpriteRT);
	}

	public IEnumerator<float> SetTextAndAnimate(string text)
	{
		_messageQueue.Add(text);

		// Only the caller that finds the queue empty runs the display routine; later callers just
		// queue their text and wait.
		if(_messageQueue.Count == 1)
		{
			yield return Timing.WaitUntilDone(SetTextAndAnimateRoutine(text), _textTag);
		}
		else
		{
			// Waiting callers resume once at most one message remains, or at once after
			// StopSpeaking replaces the queue.
			while(_messageQueue.Count > 1)
			{
				yield return 0f;
			}
		}
	}

	public void StopSpeaking()
	{
		// The tag is killed before CloseBubble, because the close tweens reuse the same tag and
		// would be killed too if the order were reversed.
		Routines.Kill(_textTag);
		_messageQueue = new List<string>(); // Empty the queue
		_isAnimating = false;

		CloseBubble();
	}

	private IEnumerator<float> SetTextAndAnimateRoutine(string text)
	{
		_isAnimating = true;
		_bubbleSpriteRT.sizeDelta = _tinySize;
		_localizer.UpdateText(string.Empty);

		bool isShrunken = true;

		while(_messageQueue.Count > 0)
		{
			_localizer.UpdateText(_messageQueue[0]);
			// Mesh and canvas updates are forced so the bubble area's layout reflects the new text
			// before its size is measured.
			_text.ForceMeshUpdate();
			Canvas.ForceUpdateCanvases();
			_text.maxVisibleCharacters = 0;

			Vector2 destSize = TransformUtils.GetSizeDelta(_bubbleAreaRT, _bubbleSpriteRT);

			// The larger one resizes over the smaller one
			_bubbleSpriteRT.DOSizeDelta(destSize, 0.5f * _speed).SetEase(_bubbleAreaRT.rect.height > _bubbleSpriteRT.rect.height ? Ease.OutBack : Ease.InBack).SetId(_textTag);

			// The fade-in runs only for the first message of a showing.
			if(isShrunken)
			{
				_canvasGroup.DOFade(1, 0.25f * _speed).SetId(_textTag);
				isShrunken = false;
			}

			// The per-character multiplier is 0.75 when the density value is 0, otherwise 0.4.
			float densityMult = (int)Translation.instance.GetCurrentDensity() == 0 ? 0.75f : 0.4f;

			yield return Timing.WaitForSeconds(0.4f * _speed);
			yield return Timing.WaitUntilDone(RevealCharactersRoutine(densityMult), _textTag);
			yield return Timing.WaitForSeconds(1);

			// The message is removed only after it has been revealed and held, so the queue count
			// still includes the message being shown.
			_messageQueue.RemoveAt(0);
		}
		
		CloseBubble();
	}

	public void CloseBubble()
	{
		_bubbleSpriteRT.DOSizeDelta(_tinySize, 0.5f * _speed).SetEase(Ease.OutBack).SetId(_textTag);
		_canvasGroup.DOFade(0, 0.15f * _speed).SetId(_textTag);

		_isAnimating = false;
	}

	private IEnumerator<float> RevealCharactersRoutine(float speed)
	{
		float delayPerchar = 0.125f * speed;

		_text.maxVisibleCharacters = 0;

		// Reveal time scales with text length: at a multiplier of 0.75 each character takes
		// 0.09375 seconds, so 40 characters take 3.75 seconds.
		float animTime = delayPerchar * _text.text.Length;
		_text.DOMaxVisibleCharacters(_text.text.Length, animTime).SetEase(Ease.Linear).SetId(_textTag);

		yield return Timing.WaitForSeconds(animTime);
	}
}
