/*
 * Destroys its object once it lies far enough to the right of the camera. Init measures the
 * combined sprite bounds and stores the camera's half-width plus the sprite half-width as the
 * distance. It then starts a MEC coroutine, tagged for this instance, that checks once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MEC;

namespace MoonRider
{
    public class DestroyWhenOffscreenBehavior : KTBehavior
    {
        private float _distFromCamToDestroy;
        private Transform _cam;
        private string _tag;

        public void Init(Camera cam)
        {
            // uses the sprite bounds plus half the camera width as range to destroy from
            List<SpriteRenderer> rendAll = new List<SpriteRenderer>();
            // GetComponentsInChildren also returns renderers on this object, and encapsulating the
            // same bounds twice changes nothing. If no renderer is found at all, rendAll[0]
            // throws.
            rendAll = GetComponentsInChildren<SpriteRenderer>(transform).ToList();
            SpriteRenderer rend = GetComponent<SpriteRenderer>();
            if (rend != null)
            {
                rendAll.Add(rend);
            }
            
            Bounds spriteBounds = rendAll[0].bounds;
            for (int i = 0; i < rendAll.Count; i ++)
            {
                spriteBounds.Encapsulate(rendAll[i].bounds);
            }

            // Example: a camera half-width of 5 and a sprite half-width of 2 give 7, so the object
            // goes once its x exceeds the camera's x by more than 7.
            _distFromCamToDestroy = (CameraUtils.OrthographicBounds(cam).extents.x + spriteBounds.extents.x);
            _cam = cam.transform;

            _tag = Routines.GetTag(this, "dwosb");
            Timing.RunCoroutine(CheckIfDestroyable(), _tag);
        }

        public IEnumerator<float> CheckIfDestroyable()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(1f);
                float diff = transform.position.x - _cam.position.x;
                // Only a positive difference counts, so objects to the left of the camera are
                // never destroyed here, and the model's _keepObjectsForever flag suppresses
                // destruction. The loop itself never exits.
                if (diff > _distFromCamToDestroy && !MRGameModel.instance._keepObjectsForever)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
