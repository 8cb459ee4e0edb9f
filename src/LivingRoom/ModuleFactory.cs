/*
 * Turns a RoomStateType into a live module by instantiating one of five inspector-assigned
 * prefabs. Make returns the clone's IRoomModule component, or null when the type is unknown or its
 * prefab field is empty.
 */
using UnityEngine;

namespace LivingRoom {
    public class ModuleFactory : SingletonKTBehavior< ModuleFactory > {

        public GameObject _shopModule;
        public GameObject _visitorModule;
        public GameObject _furnitureModule;
        public GameObject _consoleModule;
        public GameObject _introModule;


        public void Init() {

        }

        public IRoomModule Make(RoomStateType t) {
            GameObject prefab = null;
            if (t == RoomStateType.VISITOR) {
                prefab = _visitorModule;
            } else if (t == RoomStateType.FURNITURE) {
                prefab = _furnitureModule;
            } else if (t == RoomStateType.CONSOLE || t == RoomStateType.INTRO_END) {
                prefab = _consoleModule;
            } else if (t == RoomStateType.SHOP) {
                prefab = _shopModule;
            } else if (t == RoomStateType.INTRO) {
                prefab = _introModule;
            } else {
                Debug.LogError("Don't know how to make: " + t);
            }


            if (prefab == null) {
                return null;
            }

            GameObject inst = Instantiate(prefab);
            // Resets the clone's name to the prefab's, dropping the "(Clone)" suffix Unity adds.
            inst.name = prefab.name;
            return inst.GetComponent<IRoomModule>();


        }

        
    }



}
