namespace DinoFinder
{
	/// <summary>
	/// One level's layout: how many creatures and obstacles, its environment, and the ranges
	/// (world units, or sorting orders for the layers) things are placed in.
	/// </summary>
	public class DFLevel
	{
		public int _choices;
		public int _obstacles;
		public Environment _environment;
		public MinMax _screenXRange;
		public MinMax _screenYRange;
		public MinMax _bgLayerRange;
		public MinMax _foreLayerRange;
		public MinMax _itemXRange;
		public MinMax _itemYRange;
	}
}
