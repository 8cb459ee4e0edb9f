using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// The DinoFinder game's state that the shared views read, and its debug switches
	/// (Jackhammer checks they are off).
	/// </summary>
	public class DFModel : SingletonKTBehavior<DFModel>
	{
		public EnvironmentType _forceEnvironment = EnvironmentType.NONE;
		public bool _skipTitles;
		public bool _infiniteTime;
		[HideInInspector]
		public float _secondsLeft;

		/// <summary>
		/// Infinite with _infiniteTime, so the time-running-out effects never start.
		/// </summary>
		public float GetSecondsLeft()
		{
			return _infiniteTime ? float.PositiveInfinity : _secondsLeft;
		}
	}
}
