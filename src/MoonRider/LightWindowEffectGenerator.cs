/*
 * Sweeps a UI effect horizontally across the car glass. Fire instantiates the prefab under the
 * CarGlass transform, sizes it to a strip 30 wide and as tall as the screen, starts it just past
 * the canvas's left edge and tweens it with DOTween to the matching right edge, destroying it on
 * completion. Init must run first to find CarGlass and Canvas by name.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MEC;

namespace MoonRider
{
    // makes the glow reflection through the window
    public class LightWindowEffectGenerator : SingletonKTBehavior<LightWindowEffectGenerator>
    {
        public GameObject _effectPrefab;
        public float _effectTime;
        public Ease _ease;

        private RectTransform _canvasRT;
        private Transform _effectParent;
        private List<RectTransform> _effects;
        private string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "lweg");
            _effectParent = GameObject.Find("CarGlass").transform;
            _effects = new List<RectTransform>();
            _canvasRT = GameObject.Find("Canvas").GetComponent<RectTransform>();
        }

        public void DestroyEffect(GameObject g)
        {
            Destroy(g);
        }
        public void Fire(float speed = 1f)
        {
            
            GameObject eff = Instantiate(_effectPrefab, Vector3.zero, _effectPrefab.transform.rotation);
            RectTransform rt = eff.GetComponent<RectTransform>();
            rt.SetParent(_effectParent);
            rt.localScale = Vector3.one;
            Vector2 size = new Vector2(30f, Screen.height);
            rt.sizeDelta = size;

            // Half the canvas width plus half the strip width places the strip fully outside.
            // Example: a canvas 1080 wide gives endX 540 + 15 = 555, so it travels from -555 to
            // 555.
            float endX = ((_canvasRT.sizeDelta.x / 2f) + (rt.sizeDelta.x / 2f));
            rt.anchoredPosition = new Vector2(-endX, 0f);
            _effects.Add(rt);
            // Duration grows linearly with speed, so larger values make the sweep slower; every
            // tween carries _tag as its id.
            rt.DOLocalMoveX(endX, _effectTime * (speed / 1f), false).SetEase(_ease).OnComplete(() => DestroyEffect(eff)).SetId(_tag);
        }
    }
}
