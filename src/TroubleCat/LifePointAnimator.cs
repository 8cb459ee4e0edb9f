/*
 * Animates one life icon. While alive it rocks back and forth and throbs in size in endless tween
 * chains. When the reported life fraction falls below its own limit, it plays a one-time death
 * that tints, shakes and throws it with physics before destroying it. Init must run before
 * Animate. Wave and Throb each restart from their tween's completion, and both chains carry one
 * tag that Animate passes to Routines.Kill before starting them.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;
using DG.Tweening;
using UnityEngine.UI;

namespace TroubleCat
{
    public class LifePointAnimator : KTBehavior
    {
        public float _scaleMult = 1.2f;
        public float _scaleTime = 3.0f;
        public float _waveTime = 3.0f;
        public float _waveAmount = 20.0f;
        public float _punchTime = 1.0f;
        public Vector3 _punchPower;
        public MinMax _xThrowDir;
        public float _yThrow;
        public MinMax _throwTorque;
        public float _gravityScale = 1.0f;

        Vector3 _originalScale = Vector3.one;
        Vector3 _startRotation;
        float _lifePercentLimit;
        float _totalTime;
        float _thisOffset;
        bool _scaleUp;
        bool _rotUp;
        bool _alive = true;

        Transform _iconSprite;
        RectTransform _rt;
        Transform _uiParent;

        string _tag;
        string _animationTag;

        public void Init(float totalTime, float thisOffset, float lifePercentLimit)
        {
            _tag = Routines.GetTag(this, "lpan");
            _animationTag = Routines.GetTag(this, "lpthrob");

            _iconSprite = transform.Find("LifePointSprite");
            _totalTime = totalTime;
            _thisOffset = thisOffset;

            _startRotation = transform.eulerAngles;
            var tempVec = _startRotation;
            // Starts tilted one wave amount back, so the first Wave swings twice that amount: with
            // 20 degrees, from -20 to +20 around the start angle.
            tempVec.z -= _waveAmount;

            transform.eulerAngles = tempVec;
            _rt = GetComponent<RectTransform>();
            _rt.localScale = Vector3.one;
            _uiParent = GameObject.Find("UI").GetComponent<RectTransform>();

            _lifePercentLimit = lifePercentLimit;
        }
        public void Animate()
        {
            if (!_alive)
            {
                return;
            }

            Routines.Kill(_animationTag);
            Wave();
            Throb(true);
        }
        void Wave()
        {
            // Flips direction on each call, so successive tweens alternate between the two
            // extremes.
            _rotUp = !_rotUp;

            var endVal = _startRotation;

            if (_rotUp)
            {
                endVal.z += _waveAmount;
            }
            else
            {
                endVal.z -= _waveAmount;
            }
            transform.DORotate(endVal, _waveTime)
                .SetEase(Ease.InOutQuad)
                .OnComplete(() => Wave())
                .SetId(_animationTag);
        }

        public void ReceiveNewLifePercent(float newPercent)
        {
            // Only the first drop below the limit acts. _alive keeps the death from starting twice
            // and makes later Animate calls return early.
            if (newPercent < _lifePercentLimit && _alive)
            {
                Routines.Kill(_tag);
                _alive = false;
                Timing.RunCoroutine(KillOverTime(), _tag);
            }
        }

        void Throb(bool firstTime = false)
        {
            // Each up phase waits _totalTime before growing, and each down phase starts at once.
            // The first call also adds this icon's offset, which staggers the icons. With a 6 s
            // wait and a 3 s scale time, one pulse cycle takes 12 s.
            _scaleUp = !_scaleUp;

            var endVal = _originalScale;
            float delay = 0.0f;

            if (_scaleUp)
            {
                endVal *= _scaleMult;
                delay = _totalTime;
            }

            if (firstTime)
            {
                delay += _thisOffset;
            }

            transform.DOScale(endVal, _scaleTime)
                .SetDelay(delay)
                .SetEase(Ease.InOutQuad)
                .OnComplete(()=> 
                {
                    Throb(false);
                })
                .SetId(_animationTag);
        }

        IEnumerator<float> KillOverTime()
        {
            // Moves the icon under the UI root while keeping its world position, so the throw is
            // no longer tied to the row.
            _rt.SetParent(_uiParent);
            _iconSprite.DOPunchPosition(_punchPower, _punchTime)
                .SetEase(Ease.OutQuad)
                .SetId(_tag);

            _iconSprite.GetComponent<Image>().DOColor(Color.red, _punchTime).SetId(_tag);

            // Physics starts a third of the way into the punch. With a 1 s punch, the icon is
            // thrown at 0.33 s and destroyed at 2.33 s.
            yield return Timing.WaitForSeconds(_punchTime / 3.0f);

            var rb2d = gameObject.AddComponent<Rigidbody2D>();
            // Random sideways speed from the range, fixed upward speed and random spin.
            rb2d.velocity = new Vector2(_xThrowDir.GetRandom(), _yThrow);
            rb2d.angularVelocity = _throwTorque.GetRandom();
            rb2d.gravityScale = _gravityScale;
            rb2d.drag = 0.0f;

            _ = gameObject.AddComponent<PauseableRigidbody2D>();

            yield return Timing.WaitForSeconds(_punchTime * 2.0f);

            Destroy(gameObject);
        }
    }
}
