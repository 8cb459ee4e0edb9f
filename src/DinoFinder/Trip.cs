using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// Where a creature walks next, and the curves easing its x and y on the way (0..1 of the
	/// trip in, 0..1 of the distance out).
	/// </summary>
	public class Trip
	{
		public Destination _destination;
		public AnimationCurve _xCurve;
		public AnimationCurve _yCurve;
	}
}
