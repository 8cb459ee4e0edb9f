using System.Collections.Generic;
using UnityEngine;


namespace Fundoku
{
	/// <summary>
	/// Create a grid of LatchPoint game objects.
	/// </summary>
	public class SUGridFactory : SingletonKTBehavior<SUGridFactory>
	{
		public GameObject _boxPrefab;	// Prefab


		/// <summary>
		/// Init this instance.
		/// </summary>
		public void
		Init()
		{	
		}
		/// <summary>
		/// Create the grid of LatchPoint game objects.
		/// </summary>
		/// <returns>The grid.</returns>
		/// <param name="size">Width of the grid.</param>
		/// <param name="c">Color of the grid.</param>
		/// <param name="padding">Padding between sub grids.</param>
		public SUGrid
		MakeGrid(int size, Color c, float padding=0.025f)
		{	
			SUGrid	grid		= new SUGrid();
			Transform	gridGO	= new GameObject("Grid").transform;
			grid._parentTransform	= gridGO;
			// Box width comes from the prefab sprite bounds, e.g. extents 0.5 gives 1.0, then 0.99
			// after the gap.
			float	boxSize		= _boxPrefab.GetComponent<SpriteRenderer>().bounds.extents.x * 2;
			boxSize				-= 0.01f; // add padding between drawings.
			// size must be a perfect square (4, 9) for the sub-grids to line up; integer
			// truncation otherwise gives uneven blocks.
			float	subSize 	= Mathf.Sqrt(size);
			int		subSizeInt	= (int)subSize;
			float	gridSize	= size * boxSize;
			// Centres the grid: for size 4 and box 1, startX is -1.5 so the columns sit at -1.5,
			// -0.5, 0.5, 1.5.
			float 	startX		= -(gridSize - boxSize) / 2;
			float 	origStartX	= startX;
			// Starts half a box above the top row because the first x == 0 step subtracts one box
			// before placing.
			float 	startY		= (gridSize + boxSize) / 2;
			int		prevSubY	= 0;
			int		prevSubX	= 0;
			for (int i = 0; i < Mathf.Pow(size, 2); i ++)
			{
				// Cells are laid out row-major: index i sits at row i / size, column i % size.
				int		y		= Mathf.FloorToInt(i / size);
				int		x		= i % size;
				int		subY	= Mathf.FloorToInt(y/subSizeInt);
				int		subX	= Mathf.FloorToInt(x/subSizeInt);
				Transform	t	= Instantiate(_boxPrefab).transform;
				LatchPoint	l	= t.GetComponent<LatchPoint>();
				l._fill			= t.Find("Fill").GetComponent<SpriteRenderer>();
				l._box			= t.GetComponent<SpriteRenderer>();
				grid._latchPoints.Add(l);
				l._box.color	= c;
				l._boxColor		= c;
				t.SetParent(gridGO);
				t.name				= i.ToString();
				if (x == 0)
				{
					startY	-= boxSize;
					startX	= origStartX;
					// Extra padding is added only when a row crosses into a new sub-grid band,
					// e.g. between rows 1 and 2 for size 4.
					if (prevSubY != subY)
					{
						startY	-= padding;
					}
				}
				else if (prevSubX != subX)
				{
					startX	+= padding;
				}
				// Padding is applied before placing, so the cell that opens a block sits after the
				// gap.
				t.localPosition		= new Vector3(startX, startY, 0);
				startX	+= boxSize;
				prevSubY			= subY;
				prevSubX			= subX;
			}
			return grid;
		}
	}
	///<summary> Simple wrapper for the game grid to make it easier to work with the grid. </summary>
	public class SUGrid
	{
		public Transform			_parentTransform;
		public List<LatchPoint>		_latchPoints							= new List<LatchPoint>();
	}

}
