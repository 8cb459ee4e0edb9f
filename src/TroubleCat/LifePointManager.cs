/*
 * Lays out a row of life icons for each level and relays health changes to them. ResetForLevel
 * destroys the previous icons and creates new ones left to right from a scene anchor. Each new
 * icon gets a shared pulse wait, a staggered start offset and a life threshold. ShowNewLifePercent
 * passes the current fraction to every icon not yet destroyed.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace TroubleCat
{
    public class LifePointManager : SingletonKTBehavior<LifePointManager>
    {
        public float _distBetween = 30.0f;
        public float _yPercentUp = 0.1f;
        public float _timePerIcon = 1.0f;
        public float _extraTimePerIcon = 1.0f;
        public GameObject _lifeIconPrefab;

        RectTransform _lifeIconParent;
        Vector2 _lifeIconOrigin;
        List<LifePointAnimator> _lifePointAnimators;

        public void Init()
        {
            _lifePointAnimators = new List<LifePointAnimator>();
            _lifeIconParent = GetComponent<RectTransform>();
            _lifeIconOrigin = GameObject.Find("LifePointOrigin").GetComponent<RectTransform>().anchoredPosition;
        }
        public void ResetForLevel(int iconsToCreate)
        {
            foreach(var anim in _lifePointAnimators)
            {
                // Icons destroy themselves when they die, and Unity compares a destroyed object
                // equal to null, so those are skipped.
                if (anim != null)
                {
                    Destroy(anim.gameObject);
                }
            }

            _lifePointAnimators = new List<LifePointAnimator>();

            float totalTime = _timePerIcon * iconsToCreate;
            float xPos = _lifeIconOrigin.x;
            float yPos = _lifeIconOrigin.y;

            for (int i = 0; i < iconsToCreate; i++)
            {
                var newLifeIcon = Instantiate(_lifeIconPrefab, Vector3.zero, _lifeIconPrefab.transform.rotation);
                var rt = newLifeIcon.GetComponent<RectTransform>();
                var ani = rt.GetComponent<LifePointAnimator>();

                _lifePointAnimators.Add(ani);

                rt.SetParent(_lifeIconParent);
                rt.anchoredPosition = new Vector3(xPos, yPos, 0.0f);
                // Icons step rightward from the origin by _distBetween each.
                xPos += _distBetween;

                // With 3 icons, 1 s per icon and 1 s extra, every icon waits 6 s between pulses,
                // the offsets are 0, 1 and 2 s, and the limits are 1/3, 2/3 and 1. A health of 0.5
                // then removes the last two icons, while full health of 1 removes none.
                ani.Init(totalTime + (iconsToCreate * _extraTimePerIcon), totalTime * ((float)i / (float)iconsToCreate),
                    (float)(i+1) / (float)iconsToCreate);

                ani.Animate();
            }
        }
        public void ShowNewLifePercent(float hpPercent)
        {
            foreach(var ani in _lifePointAnimators)
            {
                if (ani != null)
                {
                    ani.ReceiveNewLifePercent(hpPercent);
                }
            }
        }
    }
}
