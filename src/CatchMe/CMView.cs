/*
 * Shows the chase levels on screen. It instantiates a level prefab, prepares that prefab's
 * FingerStartPoint child, and flashes the level name as a title that fades out. The other methods
 * play sounds, change the start point's state and forward per-frame calls to the Chasable. All of
 * them except Init and ShowLevelTitle use _chasableGO or _fingerPointBeh, so OnStartLevel must run
 * first. Init must run before any title is shown.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CatchMe
{
    public class CMView : SingletonKTBehavior<CMView> {
        
        private FingerStartPointBehavior _fingerPointBeh;
        private GameObject _chasableGO;
        private TextMeshProUGUI _levelTitle;
        private string _levelTitleTag;


        public void Init(){
            // The tag serves as the DOTween id of the title fade, so a later call can find and
            // stop it.
            _levelTitleTag = Routines.GetTag(this, "levti");
            _levelTitle = GameObject.Find("UI").transform.Find("LevelTitle").GetComponent<TextMeshProUGUI>();
            // The title starts fully transparent.
            _levelTitle.color = new Color(1, 1, 1, 0);
        }

        public void ShowLevelTitle(ChaseLevel level){
            // Clears a pending fade from an earlier call, which carries the same id, so it cannot
            // dim the new title.
            Routines.Kill(_levelTitleTag);
            _levelTitle.text = level._prefab.name;
            _levelTitle.color = Color.white;
            // The title stays opaque for 3 s, then fades to alpha 0 over 1.5 s.
            _levelTitle.DOColor(new Color(1, 1, 1, 0), 1.5f).SetId(_levelTitleTag).SetDelay(3);
        }
        public Chasable OnStartLevel(ChaseLevel l){
            ShowLevelTitle(l);
            // The level prefab itself carries the Chasable component and a FingerStartPoint child.
            _chasableGO = Instantiate(l._prefab);
            _fingerPointBeh = _chasableGO.transform.Find("FingerStartPoint").GetComponent<FingerStartPointBehavior>();
            _fingerPointBeh.Init();
            // The start point begins each level in its released state.
            _fingerPointBeh.OnRelease();

            Chasable chasable = _chasableGO.GetComponent<Chasable>();
            print("STARTING LEVEL: " + _chasableGO.name);
            chasable.OnStartLevel();
            return chasable;
        }

        public void OnLevelComplete(){
            // Only the chasable's CleanUp runs here. The instance itself is not destroyed.
            _chasableGO.GetComponent<Chasable>().CleanUp();
        }

        public void OnPlayerWin(){
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("caughtMe",0.1f, 0.5f, 1));
            _chasableGO.GetComponent<Chasable>().OnPlayerWin();
        }

        public void OnResetLevel(Chasable c){
            _fingerPointBeh.OnRelease();
            c.OnReset();
            c.ResetIdle();
        }

        public Chasable GetCurrentChasable(){ return _chasableGO.GetComponent<Chasable>(); }

        public void OnFingerInPosition(){
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("putFingerDown",0.1f, 0.25f, 1));
            _fingerPointBeh.OnPress();
        }

        public void Active_Update(Chasable c, Vector2 fingerPos){
            c.Active_Update(fingerPos);
        }

        public void StartActive(Chasable c, Vector2 fingerPos){
            c.StartActive(fingerPos);
        }

        public void Inactive_Update(Chasable c){
            c.Inactive_Update();
        }

    }
}
