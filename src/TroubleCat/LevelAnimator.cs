/*
 * Plays level entry and exit states through an Animator and slides a message text across the
 * screen with tweens. Each public coroutine waits its configured duration, so a caller that yields
 * on it resumes once the animation's time has passed. Init must run first.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using TMPro;
using DG.Tweening;

namespace TroubleCat
{
    public class LevelAnimator : SingletonKTBehavior<LevelAnimator>
    {
        public float _animationEntryTime = 1.0f;
        public float _animationExitTime = 1.0f;
        public float _textShowTime = 1.0f;

        Animator _animator;
        TextMeshPro _levelText;
        float _offScreenX;

        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "levan");
            _levelText = transform.Find("LevelText").GetComponent<TextMeshPro>();
            // Twice the camera's half width: a half width of 5 gives 10, so the text enters from x
            // -10 and leaves toward x 10.
            _offScreenX = CameraUtils.OrthographicBounds(Camera.main).extents.x * 2.0f;
            _animator = GetComponent<Animator>();

            if (DeviceDetector.GetInfo(false)._type == DeviceType.APPLE_IPAD_LANDSCAPE)
            {
                // On iPad landscape the whole group is drawn 10% larger.
                transform.localScale *= 1.1f;
            }
        }

        public IEnumerator<float> ShowLevel(int level)
        {
            _animator.SetInteger("level", level);
            _animator.SetTrigger("show");
            yield return Timing.WaitForSeconds(_animationEntryTime);
        }
        public IEnumerator<float> HideLevel()
        {
            _animator.SetTrigger("hide");
            yield return Timing.WaitForSeconds(_animationExitTime);
        }
        public void SetMessage(string newText) {
            _levelText.text = newText;
        }
        public IEnumerator<float> ShowMessage(string message)
        {
            SetMessage(message);
            // Places the text 3 units lower in z than the level bar, at the left start position.
            var zPos = GameObject.Find("level_bar").transform.position.z - 3.0f;
            _levelText.transform.position = new Vector3(
                -_offScreenX, _levelText.transform.position.y, zPos);

            _levelText.transform.DOMoveX(0.0f, _textShowTime)
                .SetEase(Ease.OutBack)
                .SetId(_tag);
            yield return Timing.WaitForSeconds(_textShowTime);
        }
        public IEnumerator<float> HideMessage()
        {
            // Exits to the opposite side from the one ShowMessage brought it in from.
            _levelText.transform.DOMoveX(_offScreenX, _textShowTime)
                .SetEase(Ease.InBack)
                .SetId(_tag);
            yield return Timing.WaitForSeconds(_textShowTime);
        }
    }
}
