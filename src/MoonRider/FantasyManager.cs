/*
 * Initializes every FantasyEffect in _effects and optionally prints each effect's immersion range
 * with its object name. Later it forwards each update call to every effect in array order.
 */
using UnityEngine;

namespace MoonRider
{
    public class FantasyManager : SingletonKTBehavior<FantasyManager>
    {
        public FantasyEffect[] _effects;
        
        public void Init()
        {
            string debugString = "FANTASY REPORT:";
            foreach (FantasyEffect effect in _effects)
            {
                effect.Init();
                debugString += string.Format("\n{0} -> {1} : {2}", effect._effectRange._min, effect._effectRange._max, effect.gameObject.name);
            }

            // The report is always built but only printed when the model's _debugFantasy flag is
            // set.
            if (MRGameModel.instance._debugFantasy)
            {
                print(debugString);
            }
        }

        public void UpdateEffects()
        {
            foreach (FantasyEffect effect in _effects)
            {
                effect.UpdateEffect();
            }
        }
    }
}
