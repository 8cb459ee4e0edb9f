/*
 * Holds the chase mode's game state: which level prefab is active, the chasable now in play, and
 * whether the player's finger (mouse button 0 or Space) is engaged. Levels cycle through
 * _levelPrefabs by an index that Init sets just before the first slot. Finger tracking hinges on
 * _fingerInPlay. Only IsFingerInPosition sets it, both IsFingerDown and IsFingerUp require it, and
 * the reset methods clear it. A level is won when the finger's world position gets close enough to
 * the chasable's dot.
 */
using UnityEngine;

namespace CatchMe
{
    public class CMModel : SingletonKTBehavior<CMModel> {
        
        public GameObject _debugLevelPrefab;
        public bool _useDebugLevel;
        public ChaseLevel _currentLevel;

        public bool _debugChasables;

        [HideInInspector]public bool _fingerInPlay;

        private bool _forceFingerUp;
        
        public GameObject[] _levelPrefabs;
        
        [HideInInspector]public int _levelNdx;

        private Chasable _currentChasable;

        public Chasable GetCurrentChasable(){ return _currentChasable; }
        public void SetCurrentChasable(Chasable c){ _currentChasable = c; }

        public void Init(SceneChangeParams s){
            // Starting at -1 means the first NextLevel call increments to 0 and loads the first
            // prefab.
            _levelNdx = -1;
        }

        public ChaseLevel NextLevel(){
            _levelNdx++;
            // Wraps around, so with three prefabs the index runs 0, 1, 2, 0, and so on.
            if(_levelNdx >= _levelPrefabs.Length){
                //loop around
                 _levelNdx = 0;
            }
            _currentLevel = new ChaseLevel(_levelPrefabs[_levelNdx]);
            return GetLevel();
        }

        public ChaseLevel GetLevel(){
            // With the debug flag set, every call returns a fresh wrapper around the debug prefab
            // and ignores _currentLevel, though NextLevel still advances the index.
            if(_useDebugLevel){
                return new ChaseLevel(_debugLevelPrefab);
            }
            return _currentLevel;
        }
        public bool IsLevelFinished(Chasable chasable){
            if(!IsFingerDown()){ return false; }
            
            if(!chasable.CanWinLevel()){ return false; }

            Vector2 fingerPos = GetFingerWorldPosition();
            Vector2 overlapCheck = (Vector2)chasable.GetDot().position;
            // This is a squared distance, so the 0.25 threshold means the finger must be within
            // 0.5 world units of the dot.
            float dist = Mathf.Abs(Vector2.SqrMagnitude(fingerPos - overlapCheck));
            return dist < 0.25f;
        }

        public void OnLevelComplete(){
        }

        public void OnStartLevel(ChaseLevel l){
            _forceFingerUp = false;
        }

        public void OnResetLevel(){
            _fingerInPlay = false;
            _forceFingerUp = false;
        }

        public bool IsFingerInPosition(){
            if (!Input.GetMouseButton (0) && !Input.GetKey(KeyCode.Space)){ 
                return false;
            }
            // The start point is looked up by name on every call.
            Vector3 fingerStartPoint = GameObject.Find("FingerStartPoint").transform.position;
            Vector2 fingerPos = GetFingerWorldPosition() - new Vector2(fingerStartPoint.x, fingerStartPoint.y);
            float dist = Mathf.Abs(fingerPos.sqrMagnitude); 
            // This is set whenever the button or key is held, even if the finger is not near the
            // start point. It is what arms IsFingerDown and IsFingerUp. The 0.5 squared threshold
            // is about 0.71 world units.
            _fingerInPlay = true;
            return dist < 0.5f;
        }

        public bool IsFingerDown(){
            return _fingerInPlay && (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space));
        }

        public void OnForceResetLevel(){
            _fingerInPlay = false;
            _forceFingerUp = true;
        }

        public bool IsFingerUp(){
            // Once forced, this reports up on every call until OnStartLevel or OnResetLevel clears
            // the flag.
            if(_forceFingerUp){ return true; }
            // The Up variants are true only on the frame of release.
            return _fingerInPlay && (Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space));
        }

        public Vector2 GetFingerScreenPosition(){ return (Vector2)Input.mousePosition; }
        public Vector2 GetFingerWorldPosition(){ return CameraUtils.MouseClickToWorldPos(GetFingerScreenPosition()); }
    }

/// <summary>
/// Wraps a level prefab. CMView instantiates _prefab and shows its name as the level title.
/// </summary>
[System.Serializable]
    public class ChaseLevel {
        public GameObject _prefab;
        public ChaseLevel(GameObject levelPrefab){
            _prefab = levelPrefab;
        }
    }
}
