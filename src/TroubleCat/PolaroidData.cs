/*
 * Serializable holder pairing a photo sprite with heading and text keys.
 */
using UnityEngine;

namespace TroubleCat
{
    [System.Serializable]
    public class PolaroidData
    {
        public string _textKey;
        public string _headingKey;
        public Sprite _photo;
    }
}
