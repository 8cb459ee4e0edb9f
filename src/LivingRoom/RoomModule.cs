/*
 * Defines the contract ModuleController uses to drive a room module, and a generic base class for
 * modules. Begin is called when the module becomes current, InModal when a modal opens or closes,
 * and OnDestroyModule just before the controller destroys _go. The base Begin stores the event,
 * the module's own GameObject and the debug flag; its OnEveryFrame and InModal log errors unless a
 * subclass overrides them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LivingRoom {
    public interface IRoomModule { 
        RoomStateEvent _event { get; set; }
        GameObject _go { get; set; } 

        void Begin(RoomStateEvent e, bool debug);
        void OnEveryFrame();
        void InModal(bool show);
        void OnDestroyModule(RoomStateType newState);

    }

    public class RoomModule< T > : SingletonKTBehavior< T >, IRoomModule {

        public RoomStateEvent _event { get; set; }
        public GameObject _go { get; set; }
        private string _updateTag;
        private bool _debug;

        /// <summary>
        /// Prints only when Begin received debug=true.
        /// </summary>
        public void Log(object msg) {
            if (!_debug) {
                return;
            }

            print(this.ToString() + ": " + msg.ToString());
        }

        public virtual void Begin(RoomStateEvent e, bool debug) {


            _event = e;
            _go = this.gameObject;
            _debug = debug;
            _updateTag = Routines.GetTag(this, e.ToString() + "_up");

        }

        public virtual void OnEveryFrame() {
            Debug.LogError("Should never print this from " + ToString());
        }

        public virtual void InModal(bool show) {
            Debug.LogError("UI show not implemented on " + ToString());
        }

        /// <summary>
        /// Reads _event, so it is meaningful only after Begin has stored the event.
        /// </summary>
        public override string ToString() {
            return _event.ToString();
        }

        public virtual void OnDestroyModule(RoomStateType newState) { 
        
        }
    }
}
