/*
 * Tracks whether the pointer is over this UI element: _isOver is true between pointer enter and
 * exit events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// ReSharper disable once CheckNamespace
public class NodeMapAreaButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public bool _isOver;

	public void OnPointerEnter(PointerEventData pointerEventData)
	{
		_isOver = true;
	}

	public void OnPointerExit(PointerEventData pointerEventData)
	{
		_isOver = false;
	}
}
