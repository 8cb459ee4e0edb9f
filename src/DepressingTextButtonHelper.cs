/*
 * Gives a TextMeshPro text a pressed look: a pointer press moves its anchored position by
 * _depressAmount and can darken its color, and a release restores both. A pointer exit while held
 * lifts the text but leaves _isPressing true, so entering again lowers it until the pointer is
 * released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DepressingTextButtonHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IEventSystemHandler
{
	public TMPro.TextMeshProUGUI _text;

	private Vector2 _normalPos;

	private Vector2 _depressedPos;

	private RectTransform _textRT;

	private Color _normalColor;

	private Color _depressedColor;

	private bool _isPressing;

	public Vector2 _depressAmount = new Vector2(0f, -3f);

	public float _darkenAmount = 0.8f;

	/// <summary>
	/// When false, only the position changes and the text color is left alone.
	/// </summary>
	public bool _affectIconColor = true;

	/// <summary>
	/// PopUp and PopDown read _textRT and the stored values directly, so this must have run before
	/// the first pointer event reaches them.
	/// </summary>
	public void Start()
	{
		_textRT = _text.GetComponent<RectTransform>();
		_normalPos = _textRT.anchoredPosition;
		_depressedPos = _normalPos + _depressAmount;
		_normalColor = _text.color;
		// Alpha is multiplied by 1, so only RGB darkens: 0.8 turns (1, 1, 1, 1) into (0.8, 0.8,
		// 0.8, 1).
		_depressedColor = _text.color * new Color(_darkenAmount, _darkenAmount, _darkenAmount);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		PopDown();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		PopUp();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (_isPressing)
		{
			PopUp(fromEnter: true);
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (_isPressing)
		{
			PopDown(fromEnter: true);
		}
	}

	private void PopUp(bool fromEnter = false)
	{
		if (_affectIconColor)
		{
			_text.color = _normalColor;
		}
		_textRT.anchoredPosition = _normalPos;
		// An exit passes fromEnter true, so _isPressing stays set and OnPointerEnter can lower the
		// text again.
		if (!fromEnter)
		{
			_isPressing = false;
		}
	}

	private void PopDown(bool fromEnter = false)
	{
		if (_affectIconColor)
		{
			_text.color = _depressedColor;
		}
		_textRT.anchoredPosition = _depressedPos;
		_isPressing = true;
	}
}
