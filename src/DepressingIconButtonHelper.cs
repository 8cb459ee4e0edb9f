/*
 * Makes an icon look pressed: a pointer press moves the icon's anchored position by _depressAmount
 * and can darken its color, and a release restores both. Leaving while held restores the look but
 * keeps _isPressing set, so re-entering pushes the icon down again. Start records the resting
 * position and color; PopUp and PopDown call it themselves if a pointer event arrives before Unity
 * does.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DepressingIconButtonHelper : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IEventSystemHandler
{
	public Image _icon;

	private Vector2 _normalPos;

	private Vector2 _depressedPos;

	private RectTransform _iconRT;

	private Color _normalColor;

	private Color _depressedColor;

	private bool _isPressing;

	private bool _initted;

	public Vector2 _depressAmount = new Vector2(0f, -3f);

	public float _darkenAmount = 0.8f;

	public bool _affectIconColor = true;

	public void Start()
	{
		// The guard stops a second Start, from Unity after a pointer event has already run it,
		// from recording the depressed position as the resting one.
		if (!_initted)
		{
			_initted = true;
			_iconRT = _icon.GetComponent<RectTransform>();
			_normalPos = _iconRT.anchoredPosition;
			_depressedPos = _normalPos + _depressAmount;
			_normalColor = _icon.color;
			// Alpha is multiplied by 1, so with 0.8 a color of (1, 0.5, 0, 1) becomes (0.8, 0.4,
			// 0, 1).
			_depressedColor = _icon.color * new Color(_darkenAmount, _darkenAmount, _darkenAmount);
		}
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
		if (_iconRT == null)
		{
			Start();
		}
		if (_affectIconColor)
		{
			_icon.color = _normalColor;
		}
		_iconRT.anchoredPosition = _normalPos;
		// A pointer exit passes fromEnter true, so only a real release clears the press.
		if (!fromEnter)
		{
			_isPressing = false;
		}
	}

	private void PopDown(bool fromEnter = false)
	{
		if (_iconRT == null)
		{
			Start();
		}
		if (_affectIconColor)
		{
			_icon.color = _depressedColor;
		}
		_iconRT.anchoredPosition = _depressedPos;
		_isPressing = true;
	}
}
