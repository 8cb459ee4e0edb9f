/*
 * Schedules the next spawn x for one kind of scrolling object. Init ties it to the camera,
 * CanPlaceNext reports when the camera's leading edge has passed _nextX, and MakeNew asks the game
 * controller to build the object there before moving _nextX on by a random gap.
 */
using UnityEngine;

namespace FrogJump{
    [System.Serializable]
    public class FJObject{
        public FJObjectType _name;
        [HideInInspector]
        public float _nextX;
        public MinMax _randomDistance;
        public float _parallaxMotion;
        private float _offscreenOffset;
        private Transform _camera;
        public bool _prewarmable;
        [HideInInspector]
        public MinMax _originalRandomDistance;

        /// <summary>
        /// True once camera x plus the offscreen offset is strictly past _nextX. For example,
        /// camera 5, offset 3 and _nextX 7.5 give true.
        /// </summary>
        public bool CanPlaceNext(){
            float currentX = _camera.transform.position.x + _offscreenOffset;
            if(currentX > _nextX){
                return true;
            }
            return false;
        }

        /// <summary>
        /// An explicit x wins; otherwise the next spot is the leading edge plus a random gap.
        /// </summary>
        public void ResetNextX(float? newX = null){
            float screenX = _camera.transform.position.x + _offscreenOffset;
            float nextLocation = screenX + _randomDistance.GetRandom();
            _nextX = newX!= null ? (float)newX : nextLocation;
        }

        /// <summary>
        /// Scales both gap bounds by 1 - percent from the values Init stored, so gaps shrink as
        /// intensity rises. For example, 2 to 4 at percent 0.25 becomes 1.5 to 3.
        /// </summary>
        public void ChangeIntensity(float percent){
            _randomDistance._min = _originalRandomDistance._min * (1 - percent);
            _randomDistance._max = _originalRandomDistance._max * (1 - percent);
        }

        public void MakeNew(bool isPrewarming = false){
            // During prewarm, types not marked prewarmable only skip ahead by a gap, leaving that
            // stretch empty.
            if(isPrewarming && !_prewarmable){
                _nextX += _randomDistance.GetRandom();
                return;
            }

            switch(_name){
            case FJObjectType.PLATFORM:
                FJGameController.instance.OnMakePlatform(_nextX);
                break;
            case FJObjectType.FLY:
                FJGameController.instance.OnMakeFly(_nextX);
                break;
            case FJObjectType.ROCK:
                FJGameController.instance.OnMakeRock(_nextX);
                break;
            case FJObjectType.REED:
                FJGameController.instance.OnMakeReed(_nextX);
                break;
            case FJObjectType.MIDDLE_LILY:
                FJGameController.instance.OnMakeMiddleLily(_nextX);
                break;
            case FJObjectType.FOREST:
                FJGameController.instance.OnMakeForest(_nextX);
                break;
            case FJObjectType.CLOUD:
                FJGameController.instance.OnMakeCloud(_nextX);
                break;
            }

            // Types without a case build nothing but still advance.
            _nextX += _randomDistance.GetRandom();
        }

        public void Init(float offscreenOffset, Transform camera){
            _originalRandomDistance = _randomDistance;
            _offscreenOffset = offscreenOffset;
            _camera = camera;
            _nextX = camera.position.x;
        }
    }
}
