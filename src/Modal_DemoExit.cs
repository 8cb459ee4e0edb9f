/*
 * Runs the end-of-demo screen: a full-screen noise backdrop that changes each frame, short static
 * bars spawned on request, and a TV turn-off that returns to the living room scene. Init starts
 * the backdrop transparent; TweenInStaticBG fades it and a looping static sound in, ShowStatic
 * adds bars, and ExitDemo reports PAUSE to the callback, then after the TV animator's duration
 * stops every static, hands the current noise sprite to the TV and quits to the living room with a
 * returning flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using DG.Tweening;

using System.Collections.Generic;
using System.Collections;
using System.Linq;
using MEC;

public class Modal_DemoExit : AppModal {
  
  private TVScreenAnimator _tvScreenAnimator;
  
  private RectTransform _staticParent;  
  public GameObject _staticPrefab;
  /// <summary>
  /// Holds every spawned bar so ExitDemoRoutine can stop them; entries may be destroyed objects by
  /// then.
  /// </summary>
  private List<DemoStatic> _statics;
  /// <summary>
  /// Each bar starts and ends at this width with zero height.
  /// </summary>
  private float _maxStaticWidth = 200f;
  
  private ModalCallback _cb;
  
  // -------------------------------
  // Backdrop static stuff
  // -------------------------------
  private string _staticTag;
  private CanvasGroup  _staticBG;
  private RectTransform _staticBGRT;
  private Image _staticImage;
  public Sprite[] _noiseImages;
  private PlayingSound _staticSound;
  // -------------------------------
  
  
  public override void Init(ModalType type, ModalCallback cb, Dictionary<string, object> parms, AppOverlay overlay) {
  
    _cb = cb;
    _statics = new List<DemoStatic>();
    _staticTag = Routines.GetTag(this, "statt");
    
	  base.Init(type, cb, parms, overlay);
		DisableOverlayBlockingClicks();
    
    _tvScreenAnimator = transform.Find("TVScreen").GetComponent<TVScreenAnimator>();
    _tvScreenAnimator.Init();
    
    _staticParent = GetComponent<RectTransform>();
    
    _staticBG = transform.Find("StaticBG").GetComponent<CanvasGroup>();
    _staticBGRT = _staticBG.GetComponent<RectTransform>();
    _staticImage = _staticBG.GetComponent<Image>();
    _staticImage.color = new Color( 1, 1, 1, 0); // Begin transparent, so we can fade it in at the end.
    Timing.RunCoroutine( AnimateStaticBGRoutine(), _staticTag );
  }
  
  IEnumerator<float> AnimateStaticBGRoutine() {
    
    while (true) {
            
      Vector3 newScale = VectorUtils.GetRandomDirections();
      newScale.z = 1f; // keep the z at 1... as Unity stores it with 1 anyway.
      
      _staticBGRT.localScale = newScale;
      
      _staticImage.sprite = _noiseImages[Random.Range(0, _noiseImages.Length)];
      
      yield return Timing.WaitForOneFrame;
    }
    
  }
  
  
  public void ShowStatic() {
    
    GameObject staticGO = GameObject.Instantiate(_staticPrefab);
    staticGO.transform.SetParent(_staticParent, false);
    // Index 1 places the bar directly after the first child.
    staticGO.transform.SetSiblingIndex(1); // make this static appear below the BG, but below the MainArea (which contains the inner contents)
    
    // Get references to the static
    var script = staticGO.GetComponent<DemoStatic>();
    script.Init();
    _statics.Add(script);
    RectTransform rt = staticGO.GetComponent<RectTransform>();

    // Get data
    float startHeight = 15f; // height on the TV is this, outside the TV it'll be from 0 -> 2* this
    Vector2 origScale = TransformUtils.GetSizeDelta( new Vector2(_maxStaticWidth, 0), rt);
    // The peak height is random between 0 and 15, reached by an OutBack ease that can overshoot
    // it.
    Vector2 midScale = TransformUtils.GetSizeDelta( new Vector2(_maxStaticWidth, startHeight * Random.value), rt);
    
    Image image = script._image;
    MinMax posRange = new MinMax( -70, 70);
    float fadeInSec =Random.Range(0.1f, 0.5f);
    float staySec = Random.Range(1f, 2f);
    // The two ranges overlap, so the start alpha can exceed the target: a min of 0.7 and a max of
    // 0.55 makes the bar dim as it fades.
    MinMax fadeRange = new MinMax(Random.Range(0,0.75f), Random.Range(0.5f, 1f));
    // Integer Random.Range excludes its max, giving 1 to 4 Yoyo loops; odd counts end at the max
    // alpha, even counts back at the min.
    int fadeBackIn = Random.Range(1,5);
    
    // Set data
    rt.sizeDelta = origScale;
    image.color = Color.Lerp( Color.white, Color.gray, Random.value);
    image.color = image.color.SetAlpha(fadeRange._min);
    rt.anchoredPosition = new Vector2( 0, posRange.GetRandom() );

    rt.DOAnchorPosY( posRange.GetRandom(), staySec).SetEase(Ease.Linear).SetId(_staticTag);
    image.DOFade(fadeRange._max, fadeInSec).SetId(_staticTag).SetLoops(fadeBackIn,LoopType.Yoyo);
    
    rt.DOSizeDelta(midScale, fadeInSec).SetId(_staticTag).SetEase(Ease.OutBack);
    // Delayed by staySec minus fadeInSec, the shrink ends as the position tween does: staySec 1.5
    // and fadeInSec 0.3 start it at 1.2 s and finish at 1.5 s.
    rt.DOSizeDelta(origScale, fadeInSec).SetId(_staticTag).SetEase(Ease.InBack).SetDelay(staySec - fadeInSec);
    
  }
  
  
  
  public void TweenInStaticBG(float timer) {
    // The static bg should comeIn along with the hole.
    _staticSound = SingletonKTBehavior<SoundLibrary>.instance.PlaySound( new SoundParams("tvStatic", 0.05f, 0.1f, -1));
    // The sound starts silent and reaches full volume at half the timer, while the image reaches
    // full alpha only at the full timer.
    _staticSound.SetVolume(0);
    _staticSound.TweenVolume(1, timer / 2);
    
    _staticImage.DOColor(new Color(1,1,1,1), timer).SetEase(Ease.InQuart).SetId(_staticTag);
    
  }
  
  
  public void ExitDemo() {
    
    if (_staticSound != null) {
      _staticSound.Kill();
    }

    // Clearing the back-button action keeps a back press from interrupting the exit sequence.
    SingletonMonoBehavior<AndroidBackButton>.instance.Set(new BackButtonEvent(null, BackButtonEventType.NONE));
    _cb.Invoke(Response.PAUSE, this);    
    Timing.RunCoroutine( ExitDemoRoutine(), _tag);
  }
  
  
  private IEnumerator<float> ExitDemoRoutine() { 
    
    // Waits the TV animator's duration before tearing the statics down.
    yield return Timing.WaitForSeconds(_tvScreenAnimator._sec);
    
    // Have to have a local static image for this to work
    _statics = _statics.Where( x => x != null).ToList();
    for (int i = 0; i < _statics.Count; i++) {
      _statics[i].Stop();
      _statics[i]._image.enabled = false;
    }
    _staticImage.enabled = false;
    
    // The TV shows the last noise sprite as its white image, so the screen matches the hidden
    // backdrop.
    _tvScreenAnimator.SetWhiteImage(_staticImage.sprite);
    _tvScreenAnimator.TurnOffTV( ()=> {
      SceneChangeParams ps = new SceneChangeParams(GameScene.LivingRoom);
      ps.Add("returningFromCompletedDemoGame","yes");
      SingletonMonoBehavior<App>.instance.OnQuitGame( ps );
    }, true);
  }
  
  
  public override void OnDestroy() {
    // Only touches the App and back button when the App instance is present.
    if (SingletonMonoBehavior<App>.instance) {
      SingletonMonoBehavior<App>.instance._isPaused = false;
      SingletonMonoBehavior<AndroidBackButton>.instance.Unset();  
    }
    base.OnDestroy();
  }
  

  
}
