using System.Linq;
using UnityEngine;

namespace Shop
{
	/// <summary>
	/// Lays objects out in a row through this transform, one _spacing apart, with those away from
	/// the focus set further back. The position is measured in objects: 0 puts the first object
	/// in the middle, 1 the second, and so on. Nothing here reads input; the owner moves the
	/// position and calls the two updates every frame.
	/// </summary>
	public class Accordion3D : KTBehavior
	{
		public float _spacing = 0.35f;
		public float _depthPerStep = 0.1f;
		public float _focusedScale = 1.2f;
		public float _followSpeed = 0.2f;
		public float _smoothSpeed = 0.1f;

		Accordion3DObject[] _objects = new Accordion3DObject[0];
		Vector3[] _scales = new Vector3[0];
		Quaternion[] _rotations = new Quaternion[0];
		AccordionCallback _onFocused;
		float _position;
		int _focusedNdx = -1;
		bool _allowUpdates;

		/// <summary>
		/// Each object's scale and rotation now are the ones it returns to; the first update
		/// focuses the first object.
		/// </summary>
		public void Init(Accordion3DObject[] objects, AccordionCallback onFocused)
		{
			_objects = objects;
			_onFocused = onFocused;
			_scales = objects.Select(o => o.transform.localScale).ToArray();
			_rotations = objects.Select(o => o.transform.rotation).ToArray();
			_position = 0;
			_focusedNdx = -1;
			_allowUpdates = objects.Length > 0;
		}

		public void AllowUpdates(bool state)
		{
			_allowUpdates = state;
		}

		public float GetPosition()
		{
			return _position;
		}

		/// <summary>
		/// Half an object past either end is as far as it goes.
		/// </summary>
		public void SetPosition(float position)
		{
			_position = Mathf.Clamp(position, -0.5f, _objects.Length - 0.5f);
		}

		/// <summary>
		/// Eases toward the nearest object, so a released drag settles on one.
		/// </summary>
		public void SmoothOutPosition()
		{
			SetPosition(Mathf.Lerp(_position, Mathf.Round(_position), _smoothSpeed));
		}

		/// <summary>
		/// Calls back once each time the object nearest the position changes.
		/// </summary>
		public void UpdateAccordionPositions()
		{
			if (!_allowUpdates)
			{
				return;
			}

			int ndx = Mathf.Clamp(Mathf.RoundToInt(_position), 0, _objects.Length - 1);
			if (ndx != _focusedNdx)
			{
				_focusedNdx = ndx;
				_onFocused.Invoke(_objects[ndx]);
			}
		}

		/// <summary>
		/// Dragging right raises the position, so the objects left of the focus come in from the
		/// left.
		/// </summary>
		public void UpdateObjectPositions()
		{
			if (!_allowUpdates)
			{
				return;
			}

			for (int i = 0; i < _objects.Length; i++)
			{
				Transform t = _objects[i].transform;
				float offset = _position - i;
				Vector3 target = transform.position + transform.TransformDirection(new Vector3(1, 0, 0)) * offset * _spacing + transform.forward * Mathf.Abs(offset) * _depthPerStep;
				Vector3 scale = i == _focusedNdx ? _scales[i] * _focusedScale : _scales[i];
				t.position = Vector3.Lerp(t.position, target, _followSpeed);
				t.localScale = Vector3.Lerp(t.localScale, scale, _followSpeed);
				t.rotation = Quaternion.Lerp(t.rotation, _rotations[i], _followSpeed);
			}
		}
	}
}
