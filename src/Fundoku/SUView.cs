using UnityEngine;

namespace Fundoku
{
	/// <summary>
	/// The chip colours, one per value: value 1 takes _chipColors[0].
	/// </summary>
	public class SUView : SingletonKTBehavior<SUView>
	{
		public Color[] _chipColors;
	}
}
