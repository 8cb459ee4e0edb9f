using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// One look of a level: background prefabs (one is picked) and obstacle prefabs for the screen
	/// edges.
	/// </summary>
	[System.Serializable]
	public class Environment
	{
		public EnvironmentType _type;
		public GameObject[] _backgrounds;
		public GameObject[] _foregrounds;
	}
}
