using System;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// The level data set in the scene: the frog, camera, missions, level object spawners, advice
    /// texts and finish phrases. Init must run before the model reads the spawners.
    /// </summary>
    public class FJVO : SingletonKTBehavior<FJVO>
    {
        [Serializable]
        public class AdviceDictionary : SerializableDictionary<string, string>
        {
        }

        public FrogBehavior _frog;
        public Camera _mainCamera;
        public Transform _floorMarker;
        public GirlFrogBehavior _girlFrog;
        public FJMission[] _missions;
        public GameObject[] _houses;
        public FJObject[] _levelObjects;
        /// <summary>
        /// Advice text by key. Every one-time key the game asks for must be here; numbered keys
        /// (swim1, swim2...) are only used while they exist.
        /// </summary>
        [Inspectionary("Key", "Text")]
        public AdviceDictionary _advice;
        public string[] _wonPhrases;
        public string[] _lostPhrases;

        [HideInInspector]
        public Bounds _originalCameraBounds;

        public void Init()
        {
            // Read before any zoom changes the camera.
            _originalCameraBounds = CameraUtils.OrthographicBounds(_mainCamera);
            // Objects are placed up to a full screen width past the camera's centre.
            for (int i = 0; i < _levelObjects.Length; i++)
            {
                _levelObjects[i].Init(_originalCameraBounds.extents.x * 2f, _mainCamera.transform);
            }
        }
    }
}
