/*
 * Slides a UI panel between its laid-out anchored position and a position lowered by the height of
 * its child Window. It uses a tagged tween, so each Show cancels the one before. Init must run
 * first, since Show uses the RectTransform that Init stores.
 */
using DG.Tweening;
using UnityEngine;
using MEC;

public class HideableWindow : KTBehavior
{
  public string _tag;
  public Vector2 _showY;
  public Vector2 _hideY;
  public float _topOfWindowY;

  RectTransform _rt;

  public virtual void Init( Camera cam ) // parameter is unused here but in sub-classes
  {
    // Forces a layout pass so the sizes and corners read below are current.
    Canvas.ForceUpdateCanvases();
    _tag = Routines.GetTag( this, "HideableWindow" );

    _rt = GetComponent<RectTransform>();
    _showY = _rt.anchoredPosition;
    _hideY = _rt.anchoredPosition;

    var window = _rt.Find( "Window" ).GetComponent<RectTransform>();
    _hideY.y -= window.sizeDelta.y;

    var topOfWindow = window.Find( "Top" ).GetComponent<RectTransform>();
    var worldCoords = topOfWindow.GetWorldCorners();
    _topOfWindowY = worldCoords[0].y;
  }

  public void Show( bool state, bool immediately )
  {
    DOTween.Kill( _tag );
    var dur = immediately ? 0 : 1;
    var to = state ? _showY : _hideY;
    _rt.DOAnchorPos( to, dur ).SetEase( Ease.OutCubic ).SetId( _tag );
  }
}
