/*
 * Records one module change: the target module type, a note, the Time.time at creation, and a
 * parameter dictionary. A null parms becomes an empty dictionary, so readers such as
 * MusicBehavior_LivingRoom.OnChangeModule can call ContainsKey without a null check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace LivingRoom {
    [System.Serializable]
    public class RoomStateEvent {

        public RoomStateType _module;
        public string _note;
        public float _time;
        public Dictionary<string, object> _parms;

        public RoomStateEvent (RoomStateType module, Dictionary<string, object> parms, string note) {
            _note = note;
            _module = module;
            _time = Time.time;
            _parms = parms == null ? new Dictionary<string, object>() : parms;

        }

        /// <summary>
        /// For FURNITURE with note "autoOpen" and intention=placeFurniture this gives "M:
        /// FURNITURE-- autoOpen Params: intention=placeFurniture, " with a trailing separator; null
        /// values print as "Null".
        /// </summary>
        public override string ToString() {
            string s = "NONE";
            if (_parms != null) {
                s = string.Empty;
                foreach( KeyValuePair< string, object > kvp in _parms) {
                    string val = kvp.Value == null ? "Null" : kvp.Value.ToString();
                    s += kvp.Key + "=" + val + ", ";
                }
            }

            return"M: " + _module.ToString() + "-- " + _note + " Params: " + s;
        }

    }
}
