/*
 * Waits the given delay, then starts the Button's sheen sweep and pulses the Button to 1.05 scale
 * and back every six seconds. Init must run first; it sets the tag shared by the coroutine and the
 * tweens and finds the SheenAnimator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using MEC;
using DG.Tweening;

public class BuyButtonAnimator : KTBehavior {
  
  private SheenAnimator _sheenAnimator;

  private string _tag;
  
  public void Init(float delay) {
    
    _tag = Routines.GetTag(this, "bbani");
    _sheenAnimator = transform.Find("Button").Find("Sheen").GetComponent<SheenAnimator>();
    Timing.RunCoroutine( InitRoutine(delay), _tag );
    
  }
  
  private IEnumerator<float> InitRoutine(float delay) {
    
    yield return Timing.WaitForSeconds(delay);
    
    _sheenAnimator.Init(transform.Find("Button").GetComponent<RectTransform>());
    
    
    float time = 0.25f;
    while(true) {
    
      transform.Find("Button").GetComponent<RectTransform>().DOScale( 1.05f * Vector3.one , time).SetId(_tag).SetEase(Ease.OutCubic);
      // Its delay equals the grow time, so this shrink starts as the grow ends: 0.25 s up, 0.25 s
      // down, then idle until the 6 s wait ends.
      transform.Find("Button").GetComponent<RectTransform>().DOScale( ( 1f * Vector3.one) , time).SetId(_tag).SetDelay(time).SetEase(Ease.InCubic);
      yield return Timing.WaitForSeconds(6f);
    }
    
  }
  

}
