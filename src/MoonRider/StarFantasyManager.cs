/*
 * On each update, the effect passes its current progress to every star collected in the game
 * model, as that star's fantasy level.
 */
using UnityEngine;

namespace MoonRider
{
    public class StarFantasyManager : FantasyEffect
    {
        RadioStemFantasy[] _stems;

        public override void Init()
        {
        }

        public override void UpdateEffect()
        {
            var per = GetPercentThroughEffect();
            foreach (var star in MRGameModel.instance._starsCollected)
            {
                star.SetFantasyLevel(per);
            }
        }
    }
}
