/*
 * Shows a countdown before a demoed game ends: it picks the game's cartridge picture, then once a
 * second updates the seconds-remaining text and a clock frame and fades the whole modal a step
 * further, exiting after the last step. Init reads time remaining, the game and the countdown
 * start time from parms, using 60 s and TROUBLECAT when "timeRemainingInDemo" is absent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using MEC;

public class Modal_DemoTime : AppModal {

  public Texture2D[] _cartPics;
  public KTLocalize _countdownText;
  private string _countdownTag;
  private float _demoCountdownStartTime;
  private float _timeRemainingInDemo;

  public Sprite[] _boomClockFrames;
  private Image _clockImage;

  private CanvasGroup _fadeGroup;

	public Modal_DemoTime() : base() {}

  public override void Init (ModalType type, ModalCallback baseCB, Dictionary<string, object> parms, AppOverlay overlay) {

		base.Init(type, baseCB, parms, overlay);
		DisableOverlayBlockingClicks();
    SetEaseOverShoot(0.75f);
    _countdownTag = Routines.GetTag( this, "modeco");

    // Default
    _timeRemainingInDemo = 60;

    LivingRoomGame g = LivingRoomGame.TROUBLECAT;
    _demoCountdownStartTime = 60;
    // When this key is present, "gameBeingDemoed" and "demoCountdownStartTime" are read as well.
    if (parms.ContainsKey("timeRemainingInDemo")) {
      _timeRemainingInDemo = (float)parms["timeRemainingInDemo"];
      g = (LivingRoomGame)parms["gameBeingDemoed"];
      _demoCountdownStartTime = (float)parms["demoCountdownStartTime"];
    }
    GameScene gs = LivingRoomUtils.GetGameScene(g);
    string cartPicName = "cart_pic_" + LivingRoomUtils.GetTranslationPrefix(gs);

    Texture2D pic = null;
    // The last texture with a matching name wins; with no match the image gets a null texture.
    foreach (Texture2D t in _cartPics) {
      if (t.name == cartPicName) {
        pic = t;
      }
    }
    transform.Find("GameImageHole/GameImage").GetComponent<RawImage>().texture = pic;

    // We don't want the camera peeking through while the modal is faded to ~transparent
    _fadeGroup = GetComponent<CanvasGroup>(); 

    _countdownText = transform.Find("TextHole/Text").GetComponent<KTLocalize>();
    _clockImage = transform.Find("Clock").GetComponent<Image>();

    
    Hide();
    Enter(false);

    
    Timing.RunCoroutine(CountdownRoutine(), _countdownTag);
  }

  private IEnumerator<float> CountdownRoutine() {

    string baseString = SingletonMonoBehavior<Translation>.instance.Get("MODAL_DEMOS_COUNTDOWN");
    int changes = 0;
    // changes is incremented before indexing, so the alpha reads entries 1 to 11 and the twelfth
    // update exits: five seconds at full alpha, then fading to 0.
    float[] fadeStates = new float[]{ 
      1f,
      1f,
      1f,
      1f,
      1f,
      0.75f,
      0.50f,
      0.25f,
      0.15f,
      0.1f,
      0.05f,
      0
    };

    // For testing
    if (SingletonMonoBehavior<App>.instance._quickDemos) {
      fadeStates = new float[]{ 1f,0.50f,0.25f,0};        
    }

    int frames = _boomClockFrames.Length;
            
    while (true) {
          
      // Elapsed seconds are rounded: started at 100 and now 103.6 gives 4, so 60 remaining shows
      // 56.
      int timePassed = Mathf.RoundToInt( Time.time - _demoCountdownStartTime);
      int secondsRemaining = Mathf.RoundToInt( _timeRemainingInDemo - timePassed );

      // The clock frame follows elapsed seconds, so 4 frames at 6 s shows frame 2; a negative
      // elapsed time gives a negative remainder, which the clamp turns into 0.
      int nextFrame = ( timePassed % frames);
      nextFrame = Mathf.Clamp( nextFrame, 0, _boomClockFrames.Length - 1);
      _clockImage.sprite = _boomClockFrames[ nextFrame ];

        
      _countdownText.UpdateText(string.Format(baseString, secondsRemaining));
      changes++;

      // Time has run out...
      if (changes == fadeStates.Length) {
        // Exits after the text shows its last value, one second after the alpha reached 0.
        Exit();
        yield break;
      }

      // ...so fade things out a little more and wait...
      _fadeGroup.alpha = fadeStates[changes];

      yield return Timing.WaitForSeconds(1);
    }
  }


}
