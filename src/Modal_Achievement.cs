/*
 * Shows a self-closing achievement popup with a goal's localized description and a spinning coin.
 * Init reads the goal from parms, falls back to a default goal, then starts two coroutines: one
 * that enters, plays a chime and exits after three seconds, and one that cycles the coin frames.
 * ShakeCoinFor runs its shake under the coin tag too, so TurnOffCoin stops both the spin and any
 * running shake before hiding the coin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using MEC;

public class Modal_Achievement : AppModal {
  
	private string _appearTag;
  private string _coinTag;

  public Sprite[] _coinSpinAnim;
  private Image _coinImage;
  
	public Modal_Achievement() : base() { }


  public override void Init(ModalType type, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {

    _isMute = true;
    SetEaseOverShoot(0.75f);
    
	  _coinTag = Routines.GetTag(this, "achco");
    _appearTag = Routines.GetTag(this, "moach");
    
		base.Init(type, cb, parms, overlay);
		DisableOverlayBlockingClicks();
    
    // These are the defaults.
    Goal g = new Goal(DBKey.GOAL_DF_BEAT_LEVEL_1,1,1);
    // Without a "goal" entry the popup shows the default goal's description key.
    if ( parms.ContainsKey("goal") ) {
      g = (Goal)parms["goal"]; 
    } 
    
    _coinImage = transform.Find("IconHole").Find("Icon").GetComponent<Image>();
    TextMeshProUGUI text = transform.Find("TextHole").Find("Text").GetComponent<TextMeshProUGUI>();
    text.GetComponent<KTLocalize>().ChangeKeyAndUpdate( g._descriptionKey, false);
    
    Hide();
    Timing.RunCoroutine( AppearRoutine(), _appearTag );
    Timing.RunCoroutine( AnimateCoin(), _coinTag );
	}
  

  public void TurnOffCoin() {
		Timing.KillCoroutines(_coinTag);
    _coinImage.enabled = false;
  }
  

  public void ShakeCoinFor( float time ) {
    SingletonKTBehavior<SoundLibrary>.instance.PlaySound("CoinStruggle", 0.05f);
    Timing.RunCoroutine( ShakeRoutine(time), _coinTag );
  }
  private IEnumerator<float> ShakeRoutine(float duration) {
    
    float counter = 0f;
    RectTransform coinRT = _coinImage.GetComponent<RectTransform>();

    Vector2 startPos = coinRT.anchoredPosition;
    
    while (counter < duration) {
      
      // magnitude for shake goes from 0 - 1
      float mult = (counter / duration) * 1f; 
      
      // direction
      Vector3 dir = VectorUtils.GetRandomDirections();
      Vector2 offset = new Vector2( mult * Random.value * dir.x, mult * Random.value * dir.y);
      coinRT.anchoredPosition = startPos + offset;
      yield return Timing.WaitForOneFrame;
      counter += Time.deltaTime;
      
    }
    
  }
  
  
  
  private IEnumerator<float> AnimateCoin() {
    
    int ndx = 0;
    while (true) {
      _coinImage.sprite = _coinSpinAnim[ ndx ];
      yield return Timing.WaitForSeconds(0.1f);
      ndx++;
      // Wraps to the first frame after the last; with 8 frames at 0.1 s each, one spin takes 0.8
      // s.
      if (ndx == _coinSpinAnim.Length) { ndx = 0; }
    }
    
  }
  

  
  /// <summary>
  /// Enter runs at once, and after three seconds Exit closes the popup with no user input.
  /// </summary>
  private IEnumerator<float> AppearRoutine () {
    
    Enter(false);
		SingletonKTBehavior<SoundLibrary>.instance.PlaySound( new SoundParams("AchievementClean",0.05f,0.4f) );
    yield return Timing.WaitForSeconds(3f);
    Exit();
    
  }
}
