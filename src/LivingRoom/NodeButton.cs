/*
 * Builds a horizontal map bar of place buttons plus a knob that marks the current place. Init
 * measures the bar once, then spawns a button for each node with _buttonAllowed and wires its
 * click to the callback with the node's place name. Every node, shown or not, gets a map fraction
 * and anchor x. UpdateKnobPosition tweens the knob to a node's fraction and recolors the buttons
 * so the node nearest the knob is white and the rest are dark. DestroyCurrentNodes removes the
 * buttons and empties _nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LivingRoom
{
	/// <summary>
	/// One place on the map. The hidden fields are filled in by NodeManager.Init.
	/// </summary>
	[Serializable]
	public class Node
	{
		public Sprite _sprite;
		public string _place;
		[HideInInspector] public float _positionAlongMap;
		[HideInInspector] public float _anchorX;
		[HideInInspector] public RectTransform _uiNode;
		[HideInInspector] public bool _buttonAllowed = true;
	}

	public class NodeManager : KTBehavior
	{
		public GameObject _nodePrefab;
		public GameObject _knobPrefab;
		public Node[] _nodes;
		public MinMax _nodeMapXRange;
		public RectTransform[] inOrder;
		[HideInInspector] public string _previousPlace;
		public Color _darkBGColor;
		public Color _darkIconColor;
		public float _knobPosition;
		public bool _isTweening;

		private string _tag;
		private RectTransform _nodeBar;
		private RectTransform _nodeBarSlot;
		private RectTransform _knob;
		private UnityAction<string> _onClickedNodeCB;
		private RectTransform _closestMapNode;
		private bool _initted;

		public void Init(UnityAction<string> clickedNodeCB)
		{
			_isTweening = false;
			_onClickedNodeCB = clickedNodeCB;
			// The bar measurement and knob are created only on the first call. The callback and
			// node buttons are set on every call, so _nodes must be refilled after
			// DestroyCurrentNodes before buttons appear again.
			if (!_initted)
			{
				_tag = Routines.GetTag(this, "nm");
				_nodeBar = GetComponent<RectTransform>();
				_nodeBarSlot = _nodeBar.Find("Mask").Find("Bar").GetComponent<RectTransform>();

				float _nodeBarX = _nodeBarSlot.anchoredPosition.x;
				// The usable span is the bar's x plus or minus half its width less 3.5. For
				// example, width 200 at x 0 gives -96.5 to 96.5.
				float padTotal = _nodeBarSlot.rect.width / 2 - 3.5f;
				_nodeMapXRange = new MinMax(_nodeBarX - padTotal, _nodeBarX + padTotal);
				_knob = Instantiate(_knobPrefab, _nodeBar.Find("Mask")).GetComponent<RectTransform>();
				_knob.anchoredPosition = Vector2.zero;
			}

			int nodeCt = 0;
			int nodeTotal = 0;

			for (int i = 0; i < _nodes.Length; i++)
			{
				if (_nodes[i]._buttonAllowed)
				{
					nodeTotal++;
				}
			}

			for (int i = 0; i < _nodes.Length; i++)
			{
				// Spacing counts only allowed nodes, and a skipped node takes the fraction of the
				// next allowed one. For example, allowed A, hidden B and allowed C give nodeTotal
				// 2 and fractions 0, 1 and 1.
				float percentAlong = nodeCt / (float) (nodeTotal - 1);
				var pos = new Vector2(_nodeMapXRange.GetLerped(percentAlong), 4);

				_nodes[i]._anchorX = pos.x;
				_nodes[i]._positionAlongMap = percentAlong;

				if (!_nodes[i]._buttonAllowed) continue;
				nodeCt++;

				var newNodeButton = Instantiate(_nodePrefab, _nodeBar).GetComponent<RectTransform>();
				newNodeButton.anchoredPosition = pos;
				newNodeButton.anchoredPosition = new Vector2(_nodeMapXRange.GetLerped(percentAlong), 4);

				_nodes[i]._uiNode = newNodeButton;
				var placeName = _nodes[i]._place;
				var button = newNodeButton.GetComponent<Button>();
				button.onClick.AddListener(() => _onClickedNodeCB.Invoke(placeName));
			}

			_initted = true;
		}

		public Node GetNode(string name)
		{
			for (int i = 0; i < _nodes.Length; i++)
			{
				if (_nodes[i]._place == name)
				{
					return _nodes[i];
				}
			}

			Debug.LogError("NO NODE BUTTON NAMED: " + name);
			return null;
		}

		public void DestroyCurrentNodes()
		{
			if (_nodes == null)
				return;
			for (int i = 0; i < _nodes.Length; i++)
			{
				var node = _nodes[i]._uiNode;
				if (node != null)
				{
					Destroy(node.gameObject);
				}
			}

			_nodes = new Node[0];
		}

		public void UpdateKnobPosition(string nodePlaceName, bool immediately = false)
		{
			foreach (var node in _nodes)
			{
				if (node._place == nodePlaceName)
				{
					UpdateKnobPosition(node._positionAlongMap, immediately);
					return;
				}
			}

			return;
		}

		public void UpdateKnobPosition(float percent, bool immediately = false)
		{
			// _isTweening stays true until the knob tween completes. An immediate move still runs
			// as a zero-length tween.
			_knobPosition = percent;
			Routines.Kill(_tag);
			_isTweening = true;
			float sec = immediately ? 0 : 0.5f;

			UpdateColors();
			_knob.DOAnchorPosX(_nodeMapXRange.GetLerped(percent), sec).SetEase(Ease.OutQuad).SetId(_tag)
				.OnComplete(() => _isTweening = false);
		}

		public void UpdateColors()
		{
			var colorOrderedNodes = GetClosestToKnobInOrder();
			for (int i = 0; i < colorOrderedNodes.Length; i++)
			{
				var n = colorOrderedNodes[i];

				// Only allowed nodes have a _uiNode. Index 0 is the node nearest the knob, so if
				// that node is hidden, no button turns white.
				if (!n._buttonAllowed) continue;

				var bgColor = i == 0 ? Color.white : _darkBGColor;
				var iconColor = i == 0 ? Color.white : _darkIconColor;

				n._uiNode.GetComponent<Image>().DOColor(bgColor, 0.5f).SetId(_tag);
				var icon = n._uiNode.transform.Find("Icon");
				if (icon != null)
				{

					icon.GetComponent<Image>().DOColor(iconColor, 0.5f).SetId(_tag);
				}
			}
		}

		public Node[] GetClosestToKnobInOrder()
		{
			Node[] cOrdered = new Node[_nodes.Length];
			_nodes.CopyTo(cOrdered, 0);
			// OrderBy is stable, so nodes at equal distance from the knob keep their array order.
			var closestToKnobInOrder = cOrdered.OrderBy(node => Mathf.Abs(_knobPosition - node._positionAlongMap))
				.ToArray();
			return closestToKnobInOrder;
		}
	}
}
