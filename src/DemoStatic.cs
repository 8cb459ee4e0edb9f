using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using MEC;

public class DemoStatic : KTBehavior {
  
  public Sprite[] _staticSprites;
  [HideInInspector]
  public Image _image;
  
  // Static should flip between multiple images as it animates
  // Static should flip vertically and horizontally as it animates
  
  private string _tag;
  
  public void Init() {
    _tag = Routines.GetTag(this, "exsta");  
    _image = GetComponent<Image>();
    
    Timing.RunCoroutine( StaticRoutine(), _tag);
    
  }
  
  private IEnumerator<float> StaticRoutine() {
    
    while (true) {
      // A new sprite is picked every frame. The int overload of Random.Range excludes the upper
      // bound, so the index stays inside the array.
      _image.sprite = _staticSprites[ Random.Range( 0, _staticSprites.Length) ];
      _image.transform.localScale = VectorUtils.GetRandomDirections( MathUtils.RandDirection(), MathUtils.RandDirection(), 1f);
      yield return Timing.WaitForOneFrame;
    }
    
  }
  
  public void Stop() {
    // Kills everything under this object's tag, so Init must have run first.
    Routines.Kill(_tag);
  }
}
