/*
 * A cloud drifts horizontally at a small random speed in the given direction and is destroyed once
 * it passes 0.1 units beyond the level's screen x range on the side it is heading toward. A random
 * flip and a slight random tint vary its look.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace DinoFinder
{
    public class CloudBehavior : KTBehavior {
        
        private float _speed = 1;

        private float _min, _max;
        private string _tag;
        public void Init(float direction, DFLevel curr){
            if(UnityEngine.Random.value>0.5){
                GetComponent<SpriteRenderer>().flipX = true;
            }
            // Multiplying the color scales every channel, alpha included, by 0.9–1.
            GetComponent<SpriteRenderer>().color *= UnityEngine.Random.Range(0.9f, 1f);
            _min = curr._screenXRange._min - 0.1f;
            _max = curr._screenXRange._max + 0.1f;
            // The sign of direction sets the side it travels toward, and the magnitude scales
            // 0.01–0.05 units per second.
            _speed = direction * UnityEngine.Random.Range(0.01f, 0.05f);
            _tag = Routines.GetTag(this, "clbeh");
            Timing.RunCoroutine(MoveRoutine(), _tag);
        }

        public IEnumerator<float> MoveRoutine(){
            while(true){
                // Yields one frame before each bounds check and step.
                yield return 0f;
                if(( _speed < 0 && transform.position.x < _min) || 
                (_speed > 0 && transform.position.x > _max)){
                    // Destroy takes effect at the end of the frame, so the Translate below still
                    // runs once.
                    Destroy(gameObject);
                }
                transform.Translate((_speed * Time.deltaTime), 0, 0);
            }
        }

    }
}
