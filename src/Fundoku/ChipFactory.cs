/*
 * Instantiates chips from a prefab, colors each by its kind from the palette given to Init, and
 * attaches a drop shadow that follows the chip relative to the public light.
 */
using UnityEngine;
using DG.Tweening;

namespace Fundoku
{
	public class ChipFactory : SingletonKTBehavior<ChipFactory>
	{
		public GameObject 	_chipPrefab;
		public Transform	_light;
		public Color[]		_colorsInUse;	

		public void
		Init(Color[] colors)
		{
			_colorsInUse	= colors;
		}
		public Grabbable
		MakeChip(int kind)
		{
			GameObject	chipGO	= Instantiate(_chipPrefab);
			Grabbable	g		= chipGO.GetComponent<Grabbable>();
			// Kind is 1-based: kind 1 takes _colorsInUse[0].
			g.Init(kind, _colorsInUse[kind-1]);
			PixelDropShadow ps	= chipGO.transform.Find("Shadow").GetComponent<PixelDropShadow>();
			ps._light			= _light;
			ps._shadowOf		= chipGO.transform;
			ps.Init();
			ps.SetUpdating(true);
			chipGO.name	= g._tag;
			return g;
		}
	}
}
