using UnityEngine;
using MEC;

/// <summary>
/// A drop shadow that always points the same direction with relation to it's parent.
/// </summary>
public class PixelDropShadow : KTBehavior
{
	public Transform	_light;				// Where the shadow is being cast from.
	public Transform	_shadowOf;			// Which object does this shadow belongong to.
	public bool			_canRotate;			// Is it locked to always be an angle relative to _shadowOf or can it/should it rotate with the parent.

	private bool	_isUpdating;			// Should we be updating the position.
	private float	_distance;				// Distance the shadow is from the parent object.
	private string	_tag;					// Tag for this coroutine.
	///<summary> Initialize. </summary>
	public void
	Init()
	{
		// The starting offset from the parent is kept as a fixed radius; only the direction
		// changes afterwards.
		_distance					= Mathf.Abs(Vector2.Distance(_shadowOf.position, transform.position));
		SpriteRenderer	ren			= GetComponent<SpriteRenderer>();
		// Flips are copied once here, so later flips of the parent are not mirrored.
		ren.flipX					= _shadowOf.GetComponent<SpriteRenderer>().flipX;
		ren.flipY					= _shadowOf.GetComponent<SpriteRenderer>().flipY;
		_tag						= Routines.GetTag(this, "pxds");
		Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
	}
	///<summary> Toggles updating. </summary>
	public void
	SetUpdating(bool updating)
	{
		_isUpdating	= updating;
	}
	///<summary> Update method. </summary>
	public void
	OnEveryFrame()
	{
		if (!_isUpdating) return;
		// Direction runs from the light to the object, so the shadow falls on the far side.
		Vector2	dir			= _shadowOf.position - _light.position;
		if (_canRotate)
		{
			// y is inverted and 90 degrees removed before adding the parent's z rotation, turning
			// the shadow along with the parent.
			dir.y			*= -1;
			float	angle	= VectorUtils.Get360Angle(Vector3.zero, dir) - 90;
			angle			+= _shadowOf.eulerAngles.z;
			dir				= VectorUtils.GetUnitCirclePosition(angle);
		}
		else
		{
			dir				= dir.normalized;
		}
		// Local position, so the offset is relative to the shadow's parent.
		transform.localPosition	= dir * _distance;
	}
}
