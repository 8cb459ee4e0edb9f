/*
 * Gives the object a sprite, schedules its destruction after the delay, and moves it diagonally
 * downward every frame, with horizontal speed scaled by the current wind.
 */
using UnityEngine;
using MEC;

namespace FrogJump
{
    public class DropBehavior : KTBehavior
    {

        Vector3 movement = new Vector3(0.8f, -0.8f, 0);

        string _tag;

        public void Init(Sprite s, float delay)
        {
            _tag = Routines.GetTag(this, "drbe");
            GetComponent<SpriteRenderer>().sprite = s;
            Destroy(gameObject, delay);

            movement.x *= FJGameModel.instance._currentWind;

            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
        }

        public void OnEveryFrame()
        {
            // The object moves at 10 × (0.8·wind, −0.8) units per second.
            transform.Translate(movement * Time.deltaTime * 10);
        }
    }
}
