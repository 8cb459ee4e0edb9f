/*
 * Builds the letter keyboard. Cells are sized from the canvas width so the alphabet splits into
 * two rows, and the color window is resized to fit them. Each letter becomes a button that adds it
 * to the PixelCanvas, and the base Init runs last on the final layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SignatureMaker
{
  public class AlphabetGridMaker : HideableWindow
  {
    public RectTransform _canvas;
    public RectTransform _letterGridParent;
    public RectTransform _colorWindow;
    public GameObject _letterObject;
    public Gradient _gradient;

    private PixelCanvas _pixelCanvas;
    private string _alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private float _fontRatio = 1.5f;

    public override void Init( Camera cam )
    {
      _pixelCanvas = GameObject.Find( "PixelCanvas" ).GetComponent<PixelCanvas>();
      var grid = _letterGridParent.GetComponent<GridLayoutGroup>();

      // Make the grid fit the width of the palette.
      var width = _canvas.sizeDelta.x / _alphabet.Length * 2f + 1;

      grid.cellSize = new Vector2( width, width );

      var split = Mathf.FloorToInt( _alphabet.Length / 2 );

      var win = _colorWindow.sizeDelta;
      win.y = width * 2 + 4;
      _colorWindow.sizeDelta = win;

      _colorWindow.anchoredPosition += new Vector2( 0, -3 );

      // Add all letter children.
      for( int i = 0; i < _alphabet.Length; i++ )
      {
        var letter = _alphabet[i];
        var o = GameObject.Instantiate( _letterObject, _letterGridParent );
        o.name = letter.ToString();

        var uiText = o.transform.Find( "Text" ).GetComponent<TextMeshProUGUI>();
        uiText.fontSize = width * _fontRatio;
        uiText.text = letter.ToString();

        // Color follows position within a row: i % 13 / 13 runs from 0 to 12/13, so both rows get
        // the same gradient sweep.
        var rowNdx = i % split;
        var t = (float)rowNdx / (float)split;
        uiText.color = _gradient.Evaluate( t );

        // Assign the on-click event.
        var button = o.GetComponent<Button>();
        // letter is declared inside the loop, so each listener captures its own letter.
        button.onClick.AddListener( () => _pixelCanvas.AddText( letter.ToString() ) );
      }

      base.Init( cam );
    }
  }
}
