/*
 * A pixel signature editor: touches paint a boolean drawing layer, the letters in _lettersToDraw
 * are laid out centered in a text layer, and both are merged over a background into the sprite. An
 * input coroutine and a render coroutine share the _needToRedraw flag. Edits only raise the flag;
 * the render loop redraws on its next tick and records changed states in _stateHistory for Undo.
 * Init creates the layers and history that the other members rely on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using System;
using SignatureMaker;

public class PixelCanvas : KTBehavior
{
  public Camera _camera;

  public string _hash;
  public bool _drawFromHash;
  public int _width = 26;
  public int _height = 8;
  public TextAsset _bmfm2Text;
  public bool _allowInput = true;
  public Texture2D _bgTextureLayer;
  public Texture2D[] _possibleTextures;

  private int _farthestCharX;
  public string _lettersToDraw = "ABC";
  public int _pixelsToKern = 1;
  public Vector2 _pixelFontOffset;
  private int _centeringPadding = -2;

  public Color _drawColor = Color.black;

  public bool[] _textLayer;
  private bool[] _drawingLayer;

  [HideInInspector]
  public SpriteRenderer _renderer;

  MinMax _xRange;
  MinMax _yRange;

  bool _needToRedraw;

  /// <summary>
  /// Index of the last pixel painted in the current stroke, or -1 when no stroke is active, so
  /// holding still on one pixel does not repaint it.
  /// </summary>
  int _prevNdxTouched = -1;

  /// <summary>
  /// Undo history: Init seeds it, RenderState appends to it, Undo removes from it, and Undo never
  /// takes it below one entry.
  /// </summary>
  public List<PixelCanvasState> _stateHistory;

  int _drawingInsetFromBG = 1;
  bool _wasDrawing;

  string _tag;

  public void Init()
  {
    _bgTextureLayer = SingletonKTBehavior<SignatureModel>.instance.GetBackground( "bg34" );
    _prevNdxTouched = -1;
    _stateHistory = new List<PixelCanvasState>();
    // This base entry, with hash "0" and no text, gives Undo a floor to return to.
    _stateHistory.Add( new PixelCanvasState( "0", _farthestCharX, _drawColor, _bgTextureLayer, string.Empty, _width, _height, _drawingInsetFromBG ) );

    _renderer = GetComponent<SpriteRenderer>();
    _drawingLayer = new bool[_width * _height];
    _textLayer = new bool[_drawingLayer.Length];

    // A preset hash is pushed as its own history entry and applied, so Undo can step back from it
    // to the base entry.
    if( _drawFromHash )
    {
      // Push a new copy of the state to start off the stack.
      var state = new PixelCanvasState( _hash, 0, _drawColor, _bgTextureLayer, _lettersToDraw, _width, _height, _drawingInsetFromBG );
      _stateHistory.Add( state );
      SetState( state );
    }

    RenderState();

    if( _camera == null )
      _camera = Camera.main;

    InitForInput();

    // MEC Stuff.
    _tag = Routines.GetTag( this, "pc" );
    Timing.RunCoroutine( DoInput(), _tag );
    Timing.RunCoroutine( DoRender(), _tag );
  }

  public void InitForInput()
  {
    // The touch area is the sprite's screen rectangle shrunk on every side by a tenth of its
    // height; for a 200-pixel-tall sprite that is 20 pixels. It reads _camera and _renderer, so it
    // runs after both are set.
    var min = _camera.WorldToScreenPoint( _renderer.bounds.min );
    var max = _camera.WorldToScreenPoint( _renderer.bounds.max );
    var pad = ( max.y - min.y ) / 10f;
    _xRange = new MinMax( min.x + pad, max.x - pad );
    _yRange = new MinMax( min.y + pad, max.y - pad );
  }

  // Flatten the last state of the picture+text into a hash string for exporting.
  public PixelCanvasState GetFlattenedState()
  {
    // Takes the newest history entry but overwrites its hash with the current drawing and text
    // layers merged, so the letters are baked into the exported pixels.
    var clone = _stateHistory[_stateHistory.Count - 1].Clone();

    var composite = new bool[_drawingLayer.Length];

    for( int i = 0; i < composite.Length; i++ )
      composite[i] = _drawingLayer[i] || _textLayer[i];

    clone.hash = Crypto.EncodeBools( composite );
    return clone;
  }

  public void SetColor( Button b )
  {
    if( SingletonKTBehavior<SignatureController>.instance != null )
      SingletonKTBehavior<SignatureController>.instance.OnTappedBottom();

    SingletonKTBehavior<SoundLibrary>.instance.PlaySound( "buttonHit", 0.05f );

    _drawColor = b.GetComponent<Image>().color;
    NeedToRedraw();
  }

  public void SetBG( Texture2D bg )
  {
    _bgTextureLayer = bg;
    NeedToRedraw();
  }

  public void AddText( string str )
  {
    if( SingletonKTBehavior<SignatureController>.instance != null )
      SingletonKTBehavior<SignatureController>.instance.OnTappedBottom();

    if( _lettersToDraw.Length >= 4 )
    {
      Debug.LogWarning( "Cannot draw more than four characters." );
      SingletonKTBehavior<SoundLibrary>.instance.PlaySound( "fullBump", 0.1f );
      return;
    }

    SingletonKTBehavior<SoundLibrary>.instance.PlaySound( "buttonHit", 0.05f );

    _lettersToDraw += str;
    NeedToRedraw();
  }

  public void SetState( PixelCanvasState s, Texture2D background = null )
  {
    _hash = s.hash;
    _farthestCharX = s.charX;
    // Only the drawn pixels come from the hash. The text layer is rebuilt from _lettersToDraw on
    // the next redraw, and the background changes only when one is passed in.
    _drawingLayer = Crypto.DecodeBools( s.hash, _width * _height );
    _lettersToDraw = s.text;
    _drawColor = ColorUtils.HexToRGB( s.color );

    if( background != null )
    {
      _bgTextureLayer = background;
    }

    NeedToRedraw();
  }

  public void Undo()
  {
    // Pops the newest entry and reapplies the one beneath it with its named background. The redraw
    // that follows compares against that entry and pushes nothing when the codes match.
    if( _stateHistory.Count < 2 ) return;
    _stateHistory.RemoveAt( _stateHistory.Count - 1 );

    var lastState = _stateHistory[_stateHistory.Count - 1];
    SetState( lastState, SingletonKTBehavior<SignatureModel>.instance.GetBackground( lastState.bgName ) );
    print( "UNDID, now have " + _stateHistory.Count );
  }

  void RenderState() // Always render, then check to see if we should push into stack.
  {
    // The flag is cleared before drawing, so an edit made meanwhile schedules another pass.
    _needToRedraw = false;
    DrawTextLayer();

    // Count how many are being drawn.
    var composite = new bool[_drawingLayer.Length];
    int count = 0;

    for( int i = 0; i < composite.Length; i++ )
    {
      composite[i] = _drawingLayer[i] || _textLayer[i];
      if( composite[i] ) count++;
    }

    _renderer.sprite = PixelUtils.DrawFromBoolArray( composite, _width + 2, _height + 2, _drawColor, _bgTextureLayer, _drawingInsetFromBG );
    _hash = Crypto.EncodeBools( _drawingLayer );

    var lastState = _stateHistory[_stateHistory.Count - 1];
    var curState = new PixelCanvasState( _hash, _farthestCharX, _drawColor, _bgTextureLayer, _lettersToDraw, _width, _height, _drawingInsetFromBG );

    // No entry is added while a finger is down or when nothing changed. Lifting the finger clears
    // _wasDrawing and requests a redraw, so a whole stroke becomes one history entry.
    if( lastState.shortCode == curState.shortCode || _wasDrawing )
      return;

    _stateHistory.Add( curState );
  }

  void DrawTextLayer()
  {
    _textLayer = new bool[_drawingLayer.Length];

    _farthestCharX = 0;
    var actualCharCount = 0;
    var widthsOfLetters = new List<int>();
    var lettersToDraw = new List<bool[]>();
    var lettersToDrawString = string.Empty;

    // Analyze text before we draw so we can center it horizontally.
    for( int cc = 0; cc < _lettersToDraw.Length; cc++ )
    {
      var character = _lettersToDraw[cc];
      lettersToDrawString += character.ToString();
      // Glyphs come back as square bool arrays, so the side is the square root of the length: 36
      // bools give a 6-pixel glyph.
      var lt = FontUtils.GetBMFM2Bools( character, _bmfm2Text, 16 );
      var charWidth = (int)Mathf.Sqrt( lt.Length );
      // This is the right edge the glyph would reach after the earlier kept widths plus one
      // kerning gap per earlier character. A glyph reaching _width - 2 is skipped, but later,
      // narrower ones can still fit, and every character stays in the text string.
      var wouldBeNdx = actualCharCount + charWidth + ( _pixelsToKern * cc ) - (int)_pixelFontOffset.x;

      // We will go over; char is too wide.
      if( wouldBeNdx >= _width - 2 ) // Account for black border padding.
        continue;

      actualCharCount += charWidth;

      widthsOfLetters.Add( charWidth );
      lettersToDraw.Add( lt );
    }

    _lettersToDraw = lettersToDrawString;

    // Add kerning.
    actualCharCount += ( _pixelsToKern * ( widthsOfLetters.Count - 1 ) ) - (int)_pixelFontOffset.x;
    // Example: _width 26, two 6-wide letters, kerning 1 and offset 0 give 13 columns used. Padding
    // is (26 - 13) / 2 = 6 in integer division, minus 2, so the text starts at column 4.
    var padding = Mathf.RoundToInt( _width - actualCharCount ) / 2 + _centeringPadding;

    // push string onto canvas.
    for( int letterCount = 0; letterCount < widthsOfLetters.Count; letterCount++ )
    {
      var letterToDraw = lettersToDraw[letterCount];
      var width = widthsOfLetters[letterCount];

      for( int i = 0; i < letterToDraw.Length; i++ )
      {
        // Row and column inside the glyph, then moved right by the text already laid out plus the
        // centering padding, and shifted by the font's y offset.
        var y = Mathf.FloorToInt( i / width );
        var x = i % width;

        // post-process the start.
        x += _farthestCharX;
        x += padding;

        y += (int)_pixelFontOffset.y;
        var ndx = ( y * _width ) + x;

        // Let's not even try.
        if( ndx < 0 || ndx >= _textLayer.Length )
          continue;

        if( letterToDraw[i] )
          _textLayer[ndx] = true;
      }

      // Take the letter on.
      _farthestCharX += width + _pixelsToKern;
    }
  }

  void NeedToRedraw()
  {
    _needToRedraw = true;
  }

  IEnumerator<float> DoInput()
  {
    while( true )
    {
      // Yielding negative infinity makes MEC resume on the next frame.
      if( !_allowInput )
        yield return float.NegativeInfinity;
      else if( Input.GetMouseButton( 0 ) )
      {
        // Touch position as a fraction of the padded ranges; anything outside 0 to 1 is ignored.
        var screenSpace = new Vector2( _xRange.PercentIn( Input.mousePosition.x ), _yRange.PercentIn( Input.mousePosition.y ) );

        if( screenSpace.x < 0 || screenSpace.y < 0 || screenSpace.x > 1 || screenSpace.y > 1 )
        {
          yield return float.NegativeInfinity;
          continue;
        }

        if( !_wasDrawing && SingletonKTBehavior<SignatureController>.instance != null )
          SingletonKTBehavior<SignatureController>.instance.OnDrewWithFinger();

        // Take x and y from mouse pos to find the index we are drawing to.
        var drawX = Mathf.Min( Mathf.FloorToInt( screenSpace.x * _width ), _width - 1 );
        var drawY = Mathf.Min( Mathf.FloorToInt( screenSpace.y * _height ), _height - 1 );

        var ndx = ( drawY * _width ) + drawX;

        if( ndx != _prevNdxTouched ) // No need to compute again if we aren't moving pixels.
        {
          _prevNdxTouched = ndx;
          _wasDrawing = true;
          _drawingLayer[ndx] = true;
          SingletonKTBehavior<SoundLibrary>.instance.PlaySound( new SoundParams( "pixelDraw", 0.1f, 0.4f, 1 ) );
          NeedToRedraw();
        }
      }
      else if( Input.GetMouseButtonUp( 0 ) && _wasDrawing )
      {
        _prevNdxTouched = -1;
        _wasDrawing = false;
        NeedToRedraw();
      }

      yield return float.NegativeInfinity;
    }
  }

  public IEnumerator<float> DoRender()
  {
    while( true )
    {
      if( _needToRedraw )
        RenderState();
      yield return Timing.WaitForSeconds( 0.071428575f );
    }
  }
}

/// <summary>
/// Serializable snapshot of one canvas state, kept in the undo history and compared by shortCode.
/// </summary>
[Serializable]
public class PixelCanvasState
{
  public string hash;
  public int charX;
  public string color;
  public string bgName;
  public string text;
  public string version = "1";
  public int width;
  public int height;
  public int padding;
  public string shortCode;

  public PixelCanvasState() { }

  public PixelCanvasState( string newHash, int farthestCharX, Color drawColor, Texture2D backgroundTexture, string textToDraw, int w, int h, int pad )
  {
    hash = newHash;
    charX = farthestCharX;
    bgName = backgroundTexture.name;
    color = "#" + ColorUtility.ToHtmlStringRGB( drawColor );
    text = textToDraw;
    shortCode = Crypto.EncodePixelState( this );
    width = w;
    height = h;
    padding = pad;
  }

  public PixelCanvasState Clone()
  {
    return new PixelCanvasState()
    {
      hash = this.hash,
      bgName = this.bgName,
      charX = this.charX,
      color = this.color,
      height = this.height,
      padding = this.padding,
      shortCode = this.shortCode,
      text = this.text,
      version = this.version,
      width = this.width
    };
  }
}
