/*
 * Copies the inspector's sorting layer and order onto this object's MeshRenderer once, in Awake;
 * later field changes are not applied.
 */
using UnityEngine;

namespace FrogJump
{
    [RequireComponent (typeof(MeshRenderer))]
    public class SortingLayerExposer : KTBehavior
    {
        public int SortingOrder;
        public string SortingLayerName = "Default";

        void Awake()
        {
            gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
        }
    }
}
