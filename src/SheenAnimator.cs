using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using MEC;

public class SheenAnimator : KTBehavior {

  private RectTransform _rt;
  
  private float _sec = 1f;
  private Vector2 _leftAnchorPos;
  private Vector2 _rightAnchorPos;

  private string _tag;
  
  public void Init(RectTransform buttonRT) {
    
    _tag = Routines.GetTag(this, "sheen");
  
    _rt = GetComponent<RectTransform>();
    
    // Make sure the Sheen is taller than the button, by making the sheen taller if need be
    float heightRatio = buttonRT.rect.height / _rt.rect.height;
    // Grows the height by the difference only. A button of 80 and a sheen of 60 add 20.
    if (heightRatio > 1) {
      _rt.sizeDelta += new Vector2(0, buttonRT.rect.height - _rt.rect.height);
    }
    
    // Find the left and right position, based on our width (and the button's width)
    float dist = buttonRT.rect.width / 2 + _rt.rect.width;
    _leftAnchorPos = new Vector2(-dist, 0f);
    _rightAnchorPos = new Vector2( dist, 0f);
    
    // Set it far left
    _rt.anchoredPosition = _leftAnchorPos;
    
    Timing.RunCoroutine( Shine(), _tag );
    
  }
  
  IEnumerator<float> Shine() {
    while (true) {
      _rt.anchoredPosition = _leftAnchorPos;
      _rt.DOAnchorPos(_rightAnchorPos, _sec).SetEase(Ease.InOutCubic).SetId(_tag);
      // A 1 s sweep plus a 6 s pause, so the sheen snaps back left and sweeps every 7 s.
      yield return Timing.WaitForSeconds(_sec + 6);
    }
  }
  
  
}
