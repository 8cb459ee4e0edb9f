using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// Shows the drag-to-jump hint (its child "Hand", animated in the scene) after the player has
    /// waited a while, until the first drag or jump.
    /// </summary>
    public class InstructionsManager : SingletonKTBehavior<InstructionsManager>
    {
        public float _delay = 3f;
        GameObject _hand;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "instructions");
            _hand = transform.Find("Hand").gameObject;
            _hand.SetActive(false);
        }

        public void GiveInstructions()
        {
            Timing.KillCoroutines(_tag);
            Timing.RunCoroutine(GiveInstructionsRoutine(), _tag);
        }

        IEnumerator<float> GiveInstructionsRoutine()
        {
            yield return Timing.WaitForSeconds(_delay);
            _hand.SetActive(true);
        }

        public void StopInstructions()
        {
            Timing.KillCoroutines(_tag);
            _hand.SetActive(false);
        }
    }
}
