/*
 * Plain holder for two sprite arrays, big and little, with no behavior.
 */
using UnityEngine;

namespace TroubleCat
{
    public class TargetCollection
    {
        public Sprite[] _big;
        public Sprite[] _little;
    }
}
