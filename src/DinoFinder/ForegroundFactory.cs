using UnityEngine;

namespace DinoFinder
{
	/// <summary>
	/// Lines a screen edge with obstacles from the current level's environment.
	/// </summary>
	public class ForegroundFactory : SingletonKTBehavior<ForegroundFactory>
	{
		public void PlaceOnTop(int count)
		{
			Place(count, SingletonKTBehavior<DestinationFactory>.instance._currentLevel._screenYRange._max);
		}

		public void PlaceOnBottom(int count)
		{
			Place(count, SingletonKTBehavior<DestinationFactory>.instance._currentLevel._screenYRange._min);
		}

		/// <summary>
		/// count obstacles, one in each equal slice of the screen width, drawn in the foreground
		/// layer range.
		/// </summary>
		void Place(int count, float y)
		{
			DFLevel level = SingletonKTBehavior<DestinationFactory>.instance._currentLevel;
			for (int i = 0; i < count; i++)
			{
				GameObject fg = DFFactoryUtils.InstantiateRandom(level._environment._foregrounds);
				fg.transform.position = new Vector3(level._screenXRange.GetLerped((i + Random.value) / count), y, 0f);
				fg.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(level._foreLayerRange.GetRandom());
			}
		}
	}
}
