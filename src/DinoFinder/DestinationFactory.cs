using System.Collections.Generic;
using UnityEngine;

namespace DinoFinder
{
	public class DestinationFactory : SingletonKTBehavior<DestinationFactory>
	{
		[HideInInspector]
		public DFLevel _currentLevel;	// the level last laid out, which ForegroundFactory dresses

		/// <summary>
		/// One point destination per choice at a random spot in the level's item range. The
		/// title's destination list gets them too.
		/// </summary>
		public List<Destination> MakeDestinations(DFLevel level)
		{
			_currentLevel = level;
			List<Destination> made = new List<Destination>();
			for (int i = 0; i < level._choices; i++)
			{
				Destination d = new GameObject("Destination").AddComponent<Destination>();
				d.transform.position = new Vector3(level._itemXRange.GetRandom(), level._itemYRange.GetRandom(), 0f);
				d.Init(level, 1, true);
				made.Add(d);
			}
			if (TitleController.instance != null)
			{
				TitleController.instance._currentDestinations.AddRange(made);
			}
			return made;
		}
	}
}
