/*
 * Holds one mission's settings: score goal, optional house prefab, item to find, intensity and the
 * gameplay features it turns on. ToString gives a one-line summary for logs.
 */
using UnityEngine;


namespace FrogJump{
    [System.Serializable]
    public class FJMission{
        /// <summary>
        /// FJGameView treats positive infinity here as a mission with no finite goal.
        /// </summary>
        public float _scoreGoal;
        /// <summary>
        /// May be null, in which case FJGameView builds no house.
        /// </summary>
        public GameObject _housePrefab;

        public GameObject _thingToFind;
        public bool _windy, _flies, _sinkingPlatforms, _pointMultipliers, _draggingAngles, _movingPlatforms;
        /// <summary>
        /// Data serialized under the field name _isSaveLevel still loads into this field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("_isSaveLevel")]public bool _isNewHouseLevel;
        public float _intensity;

        public FJMission(float score, float intensity, bool wind, bool flies, bool sinking, bool multiplier, bool angles, bool moving, 
                        bool isHouseLevel, GameObject prefab, GameObject thingToFind){
            _intensity = intensity;
            _housePrefab = prefab;
            _thingToFind = thingToFind;
            _scoreGoal = score;

            _windy = wind;
            _flies = flies;
            _pointMultipliers = multiplier;
            _sinkingPlatforms= sinking;
            _draggingAngles = angles;
            _movingPlatforms = moving;
            _isNewHouseLevel = isHouseLevel;
        }

        public override string ToString(){
            string housename = _housePrefab == null ? "null" : _housePrefab.name;
            return "GOAL: " + _scoreGoal + " (" + housename + ") : , W:" + _windy + ", FL:" + _flies + ", FREE:" + _draggingAngles + ", MU:" + _pointMultipliers + ", SI:" + _sinkingPlatforms +
                ", SAVE? " + _isNewHouseLevel;
        }
    }
}
