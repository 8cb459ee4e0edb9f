/*
 * Full-screen UI image channels for the TV. TVChannel caches its Image, its RectTransform and a
 * routine tag in Init, and shows or hides by enabling the image. TVBlackCover instead fades the
 * image between opaque and transparent black with DOTween. It gives each tween the same tag it
 * first passes to Routines.Kill.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LivingRoom
{
   public class ChannelText : TVChannel
   {

   }

   public class TVBlackCover : TVChannel
   {
      private Color _onColor;
      private Color _offColor;

      public override void Init()
      {
         _onColor = Color.black;
         _offColor = new Color(0f, 0f, 0f, 0f);

         base.Init();
         // Starts covered: this first Show is immediate, so the screen is black at once.
         Show(1f, true);
      }

      public override void Show(float sec, bool immediately = false)
      {
         Routines.Kill(_tag);
         // Base Show is not called, so the image's enabled state is untouched. Showing takes twice
         // the given time (2 s for sec 1), while hiding takes sec. "immediately" makes either one
         // a 0-second tween.
         _screen.DOColor(_onColor, immediately ? 0f : 2f * sec).SetId(_tag).SetEase(Ease.OutCubic);
      }

      public override void Hide(float sec, bool immediately = false)
      {
         Routines.Kill(_tag);
         _screen.DOColor(_offColor, immediately ? 0f : sec).SetId(_tag).SetEase(Ease.InCubic);
      }
   }

   public class TVChannel : KTBehavior
   {
      [HideInInspector] public string _tag;
      [HideInInspector] public Image _screen;
      [HideInInspector] public RectTransform _screenRT;

      public virtual void Init()
      {
         _screen = GetComponent<Image>();
         _screenRT = GetComponent<RectTransform>();
         _tag = Routines.GetTag(this, "noisean");
      }

      public virtual void Show(float sec, bool immediately = false)
      {
         Routines.Kill(_tag);
         _screen.enabled = true;
      }

      public virtual void Hide(float sec, bool immediately = false)
      {
         Routines.Kill(_tag);
         _screen.enabled = false;
      }
   }
}
