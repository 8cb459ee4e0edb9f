/*
 * Holds the shared jump state, which is whether the player is aiming. It also decides that a jump
 * can start only on the frame the left mouse button goes down while the pointer is not over UI.
 * Init must run before IsTouchingUI or CanStartJump, because it looks up the EventSystem.
 */
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixnenex
{
    public class VAModel : SingletonKTBehavior<VAModel>
    {
        EventSystem _eventSystem;
        public bool _isAimingJump;
        public bool IsTouchingUI() { return _eventSystem.IsPointerOverGameObject(); }

        public void Init(SceneChangeParams scp)
        {
            _eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
        }
        public bool CanStartJump() { return Input.GetMouseButtonDown(0) && !IsTouchingUI(); }
    }
}
