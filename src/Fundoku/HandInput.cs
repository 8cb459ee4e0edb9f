/*
 * Drives mouse dragging of pieces through one per-frame routine that Init starts under a tag. A
 * tap raycasts at the pointer and either grabs a writable Grabbable or triggers the reset icon.
 * Otherwise the held piece follows the pointer until the button is released or OnLatched clears
 * it. _grabbed is the state all these paths share.
 */
using DG.Tweening;
using MEC;
using System;
using UnityEngine;

namespace Fundoku
{
    public class HandInput : SingletonKTBehavior<HandInput>
    {
        private Grabbable _grabbed;
        private string _tag;

        public HandInput()
        {
        }

        public void Init()
        {
            this._tag = Routines.GetTag(this, "hai");
            Timing.RunCoroutine(TimeUtils.DoUpdate(new Action(this.OnEveryFrame), this), this._tag);
        }

        private Vector3 GetMouseWorldPos()
        {
            return Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void ScreenMouseRay()
        {
            Vector2 mouseWorldPos = GetMouseWorldPos();
            // A zero direction and zero distance make the raycast a point test for the collider
            // under the pointer.
            RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero, 0f);
            if (hit.transform == null)
            {
                return;
            }
            this._grabbed = hit.transform.GetComponent<Grabbable>();
            if (this._grabbed != null && !this._grabbed._isReadOnly)
            {
                this._grabbed.OnGrab(false);
                return;
            }
            if (hit.transform.name == "ResetIcon")
            {
                SUController.instance.OnHitResetButton();
            }
        }

        public void OnLatched(Grabbable g)
        {
            if (this._grabbed != null && g._tag == this._grabbed.name)
            {
                this._grabbed = null;
            }
        }

        private void OnEveryFrame()
        {
            if (Routines.TapScreen())
            {
                this.ScreenMouseRay();
                return;
            }
            if (this._grabbed != null)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    this._grabbed.OnLetGo();
                    this._grabbed = null;
                    return;
                }
                // Aims slightly above the pointer and keeps the piece's own z, so dragging never
                // changes its depth.
                Vector3 mouseWorldPos = this.GetMouseWorldPos() + new Vector3(0f, 0.05f, 0f);
                mouseWorldPos.z = this._grabbed.transform.position.z;
                this._grabbed.MoveTowards(mouseWorldPos);
            }
        }
    }
}
