/*
 * Splits the canvas width evenly among the color grid's children as 16-tall cells, so 320 over 8
 * swatches gives 40-wide cells. It then runs the base window setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SignatureMaker
{
  public class FitPaletteOnScreen : HideableWindow
  {
    public RectTransform _canvas;
    public RectTransform _colorGridParent;

    public override void Init( Camera cam )
    {
      // Make the grid fit the width of the palette.
      var canvasWidth = _canvas.sizeDelta.x;
      var children = (float)_colorGridParent.childCount;
      var width = canvasWidth / children;
      var grid = _colorGridParent.GetComponent<GridLayoutGroup>();
      grid.cellSize = new Vector2( width, 16 );

      base.Init( cam );
    }
  }
}
