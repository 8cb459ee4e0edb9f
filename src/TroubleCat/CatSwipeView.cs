/*
 * Draws a swipe path as one sprite per point and keeps it pulsing until cleared. ShowSwipe spawns
 * the sprites under this object at zero scale with per-point colors and sizes, then starts
 * GlowNodes. Each GlowNodes cycle launches a staggered GlowOneNode for every unreached point and
 * then restarts itself, and the sprites become visible only through these glow tweens. UpdateView
 * paints reached points, and ClearSwipe passes all three tags to Routines.Kill and destroys the
 * sprites. The reached flags come from CBGameModel and are indexed alongside the sprite arrays, so
 * both must have the same length.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;
using DG.Tweening;

namespace TroubleCat
{
    public class CatSwipeView : SingletonKTBehavior<CatSwipeView>
    {
        public GameObject _inputPointPrefab;
        public AnimationCurve _scaleMultCurve;


        public Color _startColorAttack = Color.red;
        public Color _finishColorAttack = Color.green;
        public Color _startColorHide = Color.blue;
        public Color _finishColorHide = Color.cyan;

        public Color _reachedColor = Color.yellow;

        public float _delayPerNode = 0.01f;
        public float _extraGlowTimeForWholePath = 0.2f;
        public float _glowUpTime = 0.2f;
        public float _glowDownTime = 0.4f;
        public float _scaleMultForGlow = 1.3f;

        public MinMax _scaleRange;

        public Color _colorToGlowTo = Color.white;

        /// <summary>
        /// Parallel arrays indexed by path point. ShowSwipe fills them and ClearSwipe nulls them.
        /// </summary>
        public SpriteRenderer[] _allNodes;
        public Color[] _allColors;
        public Vector3[] _allScales;
        public Sprite _firstPointSprite;

        bool[] _reachedNodes;

        string _tag;
        string _oneGlowTag;
        string _glowAllTag;

        public void Init() {
            _tag = Routines.GetTag(this, "caswvi");
            _glowAllTag = Routines.GetTag(this, "glowall");
            _oneGlowTag = Routines.GetTag(this, "onegl");
        }
        public void UpdateView() {
            _reachedNodes = SingletonKTBehavior<CBGameModel>.instance.GetNodesReached();

            for (int i = 0; i < _reachedNodes.Length; i++) {
                if (_reachedNodes[i]){
                    var nodeSprite = _allNodes[i];
                    // Stops tweens whose target is the renderer, such as the color glow, so the
                    // reached color is not overwritten. Scale tweens target the transform and keep
                    // running.
                    DOTween.Kill(nodeSprite);
                    nodeSprite.color = _reachedColor;
                }
            }
        }
        public void ClearSwipe()
        {
            Routines.Kill(_glowAllTag);
            Routines.Kill(_oneGlowTag);
            Routines.Kill(_tag);
            // Every child is destroyed, so this object must hold only path sprites.
            foreach(Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            _allNodes = null;
            _allColors = null;
            _allScales = null;
        }
        public void ShowSwipe(Vector2[] nodePositions)
        {
            int numNodes = nodePositions.Length;
            _allNodes = new SpriteRenderer[numNodes];
            _allColors = new Color[numNodes];
            _allScales = new Vector3[numNodes];

            var startColor = _startColorAttack;
            var finishColor = _finishColorAttack;

            if (SingletonKTBehavior<CBGameModel>.instance._currentSwipeReason == SwipeReason.HIDE)
            {
                startColor = _startColorHide;
                finishColor = _finishColorHide;
            }

            for (int i = nodePositions.Length - 1; i >= 0; i--)
            {
                // For 10 points, point 4 sits at 0.4. Its color is 40% of the way from start to
                // finish, and its scale comes from the curve at 0.4.
                float iPercentThrough = (float)i / (float)numNodes;

                var inputPoint = Instantiate(_inputPointPrefab);
                inputPoint.transform.position = nodePositions[i];
                inputPoint.transform.rotation = _inputPointPrefab.transform.rotation;
                inputPoint.transform.parent = transform;
                _allScales[i] = Vector3.one * _scaleRange.GetLerped(_scaleMultCurve.Evaluate(iPercentThrough));
                _allColors[i] = Color.Lerp(startColor, finishColor, iPercentThrough);

                var ptRenderer = inputPoint.GetComponent<SpriteRenderer>();
                _allNodes[i] = ptRenderer;

                
                // The first point draws above the others and takes the last point's color. That
                // color is the closest to the finish color, because the lerp stops at (n-1)/n.
                if (i == 0) {
                    ptRenderer.sortingOrder = 10;
                    ptRenderer.color = _allColors[_allColors.Length - 1];
                }
                else {
                    ptRenderer.sortingOrder = 9;
                    ptRenderer.color = _allColors[i];
                }

                // Starts invisible; the glow tweens scale it up toward its stored size.
                ptRenderer.transform.localScale = Vector3.zero;
            }

            Timing.RunCoroutine(GlowNodes(), _glowAllTag);
        }
        IEnumerator<float> GlowOneNode(int i) {
            {
                // Staggers the start of each point's glow: at 0.01 s per point, point 20 waits 0.2
                // s.
                yield return Timing.WaitForSeconds(_delayPerNode * i);

                // The reached flag is checked before each phase, so a point reached mid-glow is
                // left alone.
                if (_reachedNodes[i])
                {
                    yield break;
                }

                // The first point keeps its color and only pulses in size.
                if (i != 0) {
                    _allNodes[i].DOColor(_colorToGlowTo, _glowUpTime).SetId(_oneGlowTag);
                }

                _allNodes[i].transform.DOScale(_allScales[i] * _scaleMultForGlow, _glowUpTime)
                    .SetId(_oneGlowTag);
                yield return Timing.WaitForSeconds(_glowUpTime);

                if (_reachedNodes[i])
                {
                    yield break;
                }

                if (i != 0) {
                    _allNodes[i].DOColor(_allColors[i], _glowDownTime)
                        .SetId(_oneGlowTag);
                }

                _allNodes[i].transform.DOScale(_allScales[i], _glowDownTime)
                    .SetId(_oneGlowTag);
            }

        }
        public IEnumerator<float> GlowNodes() {
            _reachedNodes = SingletonKTBehavior<CBGameModel>.instance.GetNodesReached();
            for (int j = 0; j < _allNodes.Length; j++) {
                if (!_reachedNodes[j])
                {
                    Timing.RunCoroutine(GlowOneNode(j), _oneGlowTag);
                }
            }

            // With the defaults, a new cycle starts every 0.2 s while a single glow lasts 0.6 s,
            // so cycles overlap. Each restart runs under the same tag, so stopping coroutines
            // under that tag ends the chain.
            yield return Timing.WaitForSeconds(_extraGlowTimeForWholePath);

            Timing.RunCoroutine(GlowNodes(), _glowAllTag);
        }
    }
}
