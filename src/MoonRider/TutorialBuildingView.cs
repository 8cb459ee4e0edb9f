/*
 * Drives the tutorial building's display: a sprite with a row of shades that fade and roll up, a
 * looping arrow hint, and two text lines that type themselves out in turn. Init must run first. It
 * finds children by name, hides everything, and wires two probe detectors to game-controller
 * callbacks but leaves them disabled. Show fades the view in or out, RaiseShades enables the
 * detectors and lifts the shades, and ShowText alternates between the two text objects. Tweens are
 * grouped by tag strings so a later call can kill earlier ones before starting its own.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using static MEC.Timing;
using static Routines;

namespace MoonRider
{
    public class TutorialBuildingView : SingletonKTBehavior<TutorialBuildingView>
    {
        /// <summary>
        /// This is the shared fade level for the building sprite, every shade and the shade cover.
        /// Show tweens it and SetAlpha applies it.
        /// </summary>
        private float _alpha;
        private SpriteRenderer _r;

        private string _spriteFadeTag;

        private string _text1Tag;
        private string _text2Tag;
        private string _text1FadeTag;
        private string _text2FadeTag;
        private string _shadeTag;
        private string _arrowTag;

        /// <summary>
        /// Counts of characters revealed on each text object. ShowText tweens them upward, and the
        /// SetShowingCharacters methods copy them to maxVisibleCharacters.
        /// </summary>
        private int _textNdxShowing1;
        private int _textNdxShowing2;
        /// <summary>
        /// Chooses which text object the next ShowText call writes into. It flips after each call,
        /// so the two lines alternate.
        /// </summary>
        private bool _useTopText = true;
        private TextMeshPro _text1;
        private TextMeshPro _text2;
        /// <summary>
        /// Set by Show; ShowText returns at once while this is false.
        /// </summary>
        private bool _showing;
        private ProbeCollisionDetector _finish;
        private ProbeCollisionDetector _stars;
        /// <summary>
        /// Starts true so that the EnableTutorialColliders(false) call in Init passes the
        /// early-return check and actually removes the colliders.
        /// </summary>
        private bool _collidersEnabled = true;

        private Transform[] _shades;
        private SpriteRenderer[] _shadeSprites;
        private SpriteRenderer _shadeCover;
        private LoopingSprite _arrowAnimation;

        /// <summary>
        /// The building sprite is set through its material's _Color as white at the current alpha.
        /// Shades and the cover keep their own colors and change only alpha.
        /// </summary>
        private void SetAlpha()
        {
            _r.material.SetColor("_Color", new Color(1f, 1f, 1f, _alpha));
            for (var c = 0; c < _shadeSprites.Length; c++)
            {
                _shadeSprites[c].color = _shadeSprites[c].color.SetAlpha(_alpha);
            }

            _shadeCover.color = _shadeCover.color.SetAlpha(_alpha);
        }

        private void SetShowingCharacters1()
        {
            _text1.maxVisibleCharacters = _textNdxShowing1;
        }
        private void SetShowingCharacters2()
        {
            _text2.maxVisibleCharacters = _textNdxShowing2;
        }

        /// <summary>
        /// Loops until its tag is killed. After a 2 s lead-in it makes the arrow opaque and plays
        /// its frames until 95% done. It then holds for 1 s and waits 2 s while a 1 s fade to
        /// transparent runs, then repeats.
        /// </summary>
        IEnumerator<float> ArrowAnimationRoutine()
        {
            yield return WaitForSeconds(2f);
            while (true)
            {
                // Done as a zero-second tween so the color change carries the same arrow tag as
                // the routine.
                _arrowAnimation._renderer.DOColor(new Color(1f, 1f, 1f, 1f), 0f).SetId(_arrowTag);
                _arrowAnimation.Reset();
                _arrowAnimation.Play();
                while (_arrowAnimation.GetPercentFinished() < 0.95f)
                {
                    yield return Timing.WaitForOneFrame;
                }

                _arrowAnimation.Stop();
                yield return Timing.WaitForSeconds(1f);
                _arrowAnimation._renderer.DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetId(_arrowTag);
                yield return Timing.WaitForSeconds(2f);
            }
        }
        
        public void Init()
        {
            _shadeTag = GetTag(this, "shade");
            _text1Tag = GetTag(this, "fiadet");
            _text1FadeTag = GetTag(this, "fiadft");
            _text2Tag = GetTag(this, "fiadet");
            _text2FadeTag = GetTag(this, "fiadft");
            _spriteFadeTag = GetTag(this, "fiade");
            _arrowTag = GetTag(this, "tubar");
            _r = GetComponent<SpriteRenderer>();
            
            _text1 = transform.Find("Text1").GetComponent<TextMeshPro>();
            _text2 = transform.Find("Text2").GetComponent<TextMeshPro>();

            _alpha = 0f;

            // Each child of Shades is a shade transform whose first child holds its sprite, and
            // the two arrays share indices.
            var shadeHolder = transform.Find("Shades").transform;
            _shades = new Transform[shadeHolder.childCount];
            _shadeSprites = new SpriteRenderer[shadeHolder.childCount];
            for (var c = 0; c < shadeHolder.childCount; c++)
            {
                _shades[c] = shadeHolder.GetChild(c);
                _shadeSprites[c] = _shades[c].GetChild(0).GetComponent<SpriteRenderer>();
            }
            
            _arrowAnimation = transform.Find("ArrowAnimation").GetComponent<LoopingSprite>();
            _arrowAnimation.Init();
            // Stopped and made fully transparent so the arrow stays hidden until
            // ArrowAnimationRoutine raises its alpha.
            _arrowAnimation.Stop();
            _arrowAnimation._renderer.color = Color.clear;
            
            _shadeCover = transform.Find("ShadeCover").GetComponent<SpriteRenderer>();
            
            // With _alpha at 0, this hides the sprite, the shades and the cover before the first
            // Show.
            SetAlpha();

            _textNdxShowing1 = 0;
            SetShowingCharacters1();
            
            _textNdxShowing2 = 0;
            SetShowingCharacters2();

            // The events are bound to MRGameController.instance, so the controller must already
            // exist when Init runs.
            var finishEvent = new UnityEvent();
            finishEvent.AddListener(MRGameController.instance.OnFinishedTutorial);

            _finish = transform.Find("FinishTutorialDetector").GetComponent<ProbeCollisionDetector>();
            _finish.Init(finishEvent);
            // Both detectors stay disabled until RaiseShades, and hiding turns them off again.
            _finish.enabled = false;

            var starEvent = new UnityEvent();
            starEvent.AddListener(MRGameController.instance.OnExplainStars_Tutorial);
            
            _stars = transform.Find("StarExplainDetector").GetComponent<ProbeCollisionDetector>();
            _stars.Init(starEvent);
            _stars.enabled = false;

            EnableTutorialColliders(false);
            _text1.text = string.Empty;
            _text2.text = string.Empty;
        }

        /// <summary>
        /// Enables both detectors, hides the cover, starts the arrow loop, and collapses each
        /// shade's Y scale to zero over 2 s, delayed half a second per index. For example, with
        /// four shades the last starts at 1.5 s and finishes at 3.5 s.
        /// </summary>
        public void RaiseShades()
        {
            _stars.enabled = true;
            _finish.enabled = true;
            _shadeCover.enabled = false;
            Timing.RunCoroutine(ArrowAnimationRoutine(), _arrowTag);
            for (var c = 0; c < _shades.Length; c++)
            {
                _shades[c].DOScaleY(0f, 2f).SetEase(Ease.InOutCubic).SetId(_shadeTag).SetDelay(0.5f * c);
            }
        }

        /// <summary>
        /// Adds or removes, in the game model, the collider on this object, on every shade, and on
        /// any direct child that has one. The early return stops repeated calls with the same state
        /// from adding or removing twice.
        /// </summary>
        public void EnableTutorialColliders(bool state)
        {
            if (state == _collidersEnabled) return;
            _collidersEnabled = state;
            var col = GetComponent<Collider2D>();
            if (state)
            {
                MRGameModel.instance.AddOneCollider(col);
            }
            else
            {
                MRGameModel.instance.RemoveOneCollider(col);
            }
            for (var c = 0; c < _shades.Length; c++)
            {
                var col2 = _shades[c].GetComponent<Collider2D>();
                if (state)
                {
                    MRGameModel.instance.AddOneCollider(col2);
                }
                else
                {
                    MRGameModel.instance.RemoveOneCollider(col2);
                }
            }

            foreach (Transform tr in transform)
            {
                var preCol = tr.GetComponent<Collider2D>();
                if (preCol != null)
                {
                    if (state)
                    {
                        MRGameModel.instance.AddOneCollider(preCol);
                    }
                    else
                    {
                        MRGameModel.instance.RemoveOneCollider(preCol);
                    }
                }
            }
        }

        public void Show(bool state)
        {
            _showing = state;

            // Showing tweens _alpha to 1 over 0.5 s after a 0.5 s delay. Hiding tweens it to 0
            // over 1 s with no delay.
            var start = state ? 1 : 0;
            var finish = state ? .5f : 0f;
            var multiplier = state ? 0.5f : 1f;

            DOTween.To(() => _alpha, x =>
            {
                _alpha = x;
            }, start, multiplier).OnUpdate(SetAlpha).SetEase(Ease.OutCubic).SetDelay(finish).SetId(_spriteFadeTag);
            
            // Hiding turns off both detectors and replaces any typing or glow tweens on the texts
            // with a quarter-second fade to zero.
            if (!state)
            {
                _finish.enabled = state;
                _stars.enabled = state;
                Kill(_text2Tag);
                Kill(_text2FadeTag);
                Kill(_text1Tag);
                Kill(_text1FadeTag);
                _text1.DOFade(0, .25f).SetId(_text1FadeTag);
                _text2.DOFade(0, .25f).SetId(_text2FadeTag);
            }

            // The arrow tag is killed on both show and hide, but only hiding also stops the frame
            // animation.
            Kill(_arrowTag);
            if (!state)
            {
                _arrowAnimation.Stop();
            }
        }

        /// <summary>
        /// Does nothing unless the view is showing. Otherwise it resets the chosen line's visible
        /// count to zero, sets the new text through its localizer, and fades the line out over 0.25
        /// s before starting an endless glow. A linear tween reveals characters at 0.05 s each
        /// after the same 0.25 s delay; for example, a 40-character string takes 2 s to type.
        /// </summary>
        public void ShowText(string newText)
        {
            if (!_showing)
            {
                return;
            }

            var currentTextObject = _useTopText ? _text1 : _text2;
            var currentCountTag = _useTopText ? _text1Tag : _text2Tag;
            var currentTextFadeTag = _useTopText ? _text1FadeTag : _text2FadeTag;
            
            print("WILL BET WEENING TEXT: " + currentTextObject.transform.GetHierarchyString());
            
            if (_useTopText)
            {
                _textNdxShowing1 = 0;
                SetShowingCharacters1();
            }
            else
            {
                _textNdxShowing2 = 0;
                SetShowingCharacters2();
            }

            var oldText = currentTextObject.text;
            currentTextObject.GetComponent<KTLocalize>().UpdateText(newText, true);
            print("TUTORIAL SHOWING: " + newText);


            // Killing both tags first stops this line's earlier typing and glow, so they cannot
            // overwrite the new ones.
            Kill(currentCountTag);
            Kill(currentTextFadeTag);
            currentTextObject.DOFade(0f, .25f).SetId(currentTextFadeTag).OnComplete(() =>
            {
                GlowText(currentTextObject, currentTextFadeTag);
            });
            
            if (_useTopText)
            {
                print("TWEENING TEXT 1");
                DOTween.To(() => _textNdxShowing1, x => _textNdxShowing1 = x, newText.Length, newText.Length * 0.05f).OnUpdate(SetShowingCharacters1).SetEase(Ease.Linear).SetId(_text1Tag).SetDelay(.25f);

            }
            else
            {
                DOTween.To(() => _textNdxShowing2, x => _textNdxShowing2 = x, newText.Length, newText.Length * 0.05f).OnUpdate(SetShowingCharacters2).SetEase(Ease.Linear).SetId(_text2Tag).SetDelay(.25f);
            }

            _useTopText = !_useTopText;
        }

        /// <summary>
        /// Fades the text to a random alpha between 0.5 and 0.85 over 1 to 2 s, then calls itself
        /// on completion. The text keeps flickering until a kill on the tag breaks the chain.
        /// </summary>
        private void GlowText(TextMeshPro text, string tag)
        {
            print("GLOWING: " + text.transform.GetHierarchyString());
            text.DOFade(Random.Range(.5f, .85f), Random.Range(1f, 2f)).SetId(tag).OnComplete(() =>
            {
                GlowText(text, tag);
            });
        }

        private void FadeOutText(TextMeshPro text, string fadeTextTag)
        {
            DOTween.Kill(fadeTextTag);
            text.DOFade(0f, .5f).SetId(fadeTextTag);
        }
    }
}
