/*
 * Once Init runs with an item assigned, waits four seconds, plays a sound, shakes the item and
 * then flings it away with 2D physics.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

namespace FrogJump
{
    public class ThrowAwayItemIfLose : KTBehavior
    {
        public string _soundName;
        public Transform _throwAway;

        private string _tag;
        private float _delay = 4f;

        public void Init()
        {
            _tag = Routines.GetTag(this, "taiil");

            // With no item set, only a log line is printed and nothing is scheduled.
            if(_throwAway)
            {
                Timing.RunCoroutine(Punt(), _tag);
            }
            else
            {
                print("NO ITEM TO THROW FOR " + gameObject.name);
            }   
        }

        public IEnumerator<float> Punt() 
        {
            print("PUNTING ITEM: " + _throwAway);

            yield return Timing.WaitForSeconds(_delay);
            
            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams(_soundName, 0.1f, 1f, 1));

            // Wraps the item in a new parent at the item's old local position, so the shake moves
            // the item locally while physics moves the parent.
            Transform puntParent = new GameObject("PuntParent").transform;
            puntParent.transform.SetParent(_throwAway.parent);
            puntParent.transform.localPosition = _throwAway.localPosition;
            _throwAway.transform.SetParent(puntParent);
            _throwAway.transform.localPosition = Vector3.zero;

          

            _throwAway.DOShakePosition(1f, 0.05f, 10, 90f, false, true)
                           .SetId(_tag);

            // The one-second shake is still running when physics takes over half a second in.
            yield return Timing.WaitForSeconds(0.5f);

            Rigidbody2D body = puntParent.gameObject.AddComponent<Rigidbody2D>();
            body.gravityScale = 0.1f;
            // Spins at 200 degrees per second in a random direction and drifts up and to the
            // right; a gravity scale of 0.1 keeps the fall slow.
            body.angularVelocity = Random.value > 0.5f? -200:200;
            body.velocity = new Vector2(1.5f, 1f);

            SingletonKTBehavior<SoundLibrary>.instance.PlaySound(new SoundParams("gift_punt", 0.05f, 1f, 0));

        }
    }
}
