using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// What the DinoFinder scenes are built from: the environments, and what the camera sees.
	/// </summary>
	public class DFVO : SingletonKTBehavior<DFVO>
	{
		public Environment[] _environments;
		[HideInInspector]
		public Bounds _cameraBounds;

		public void Init()
		{
			_cameraBounds = Camera.main.OrthographicBounds();
		}
	}
}
