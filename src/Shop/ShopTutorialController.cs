/*
 * Runs the shop tutorial as a chain of spotlight modals, each one's callback starting the next:
 * swipe the product accordion, take a closer look, press back, then buy a game. The
 * category-change lesson is separate and starts on its own. Init must run before any lesson so
 * that the MEC coroutine tags exist for Routines.Kill. Progress is read from and written to
 * ShopModel's shared flags, such as _tweeningAccordion, _hasScrolledAccordionEnough,
 * _inShopTutorial and _isReadyToBuyInTutorial. Skipping any step hands control to
 * ModuleController.OnSkipTutorialSection.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;
using UnityEngine.Events;

namespace Shop
{
    public class ShopTutorialController : SingletonMonoBehavior<ShopTutorialController>
    {
        /// <summary>
        /// Tags that group coroutines so a step can stop its own routine by tag. They are unset
        /// until Init.
        /// </summary>
        private string _tag;
        private string _tutorialWaitTag;
        private string _scrollTag;

        /// <summary>
        /// Set once the five-second wait before the back-button lesson ends. After that,
        /// StopWaitingForExitButton no longer jumps ahead to the buy lesson.
        /// </summary>
        private bool _reachedBackButtonLesson;

        /// <summary>
        /// Kept so that Complete_Teach_BuyGame can finish the buy spotlight from outside. It is
        /// null until Teach_BuyGame runs.
        /// </summary>
        private Modal_TutorialSpotlight _teachBuySpotlight;

        public void Init()
        {
            _tag = Routines.GetTag( this, "shoptut" );
            _tutorialWaitTag = Routines.GetTag( this, "sctutwa" );
            _scrollTag = Routines.GetTag( this, "scroll" );
        }

        public void StartTutorial()
        {
            Teach_ShopSwipe();
        }

        /// <summary>
        /// Each yield of float.NegativeInfinity waits one MEC frame. The focus count is reset only
        /// after the accordion stops tweening, so focus changes during the tween don't count toward
        /// the four needed.
        /// </summary>
        public IEnumerator<float> WaitForUserToScroll(Modal_TutorialSpotlight spot)
        {
            while( ShopModel.instance._tweeningAccordion )
            {
                yield return float.NegativeInfinity;
            }
            ShopModel.instance.ResetProductFocusCount();
            while( !ShopModel.instance._hasScrolledAccordionEnough )
            {
                yield return float.NegativeInfinity;
            }
            print( "COMPLETED INPUT!" );
            // Reports EXITING to the spotlight, which is the response the swipe callback treats as
            // done before it moves on to the closer-look lesson.
            spot.OnCompletedInput( AppModal.Response.EXITING );
        }

        /// <summary>
        /// The spotlight box spans from the screen point at half width and 40% height to the
        /// top-right corner, both taken 1 unit along the main camera's rays. On a 1920x1080 screen
        /// that is pixel (960, 432) to pixel (1920, 1080).
        /// </summary>
        private void Teach_ShopSwipe()
        {
            // get ndc of screen 0.4
            Ray lowerLeftRay = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(Screen.width/2f, Screen.height * 0.4f, 0));
            Ray upperRightRay = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(Screen.width, Screen.height, 0));
            Vector3 lowerLeft = lowerLeftRay.GetPoint( 1 );
            Vector3 upperRight = upperRightRay.GetPoint( 1 );

            Bounds bounds = new Bounds( Vector3.Lerp(lowerLeft, upperRight, 0.5f), upperRight - lowerLeft );
            ShopView.instance.AdjustUIForState( ShopModel.instance._viewingMode, AppTutorialStep.SHOP_SWIPE.ToString() );

            ModalCallback cb = new ModalCallback();
            cb.AddListener( delegate( AppModal.Response response, AppModal modal )
            {
                if( response == AppModal.Response.EXITING )
                {
                    // Stops the scroll watcher so it can't report input again once the modal has
                    // closed.
                    Routines.Kill( _scrollTag );
                    Teach_CloserLook();
                } else if( response == AppModal.Response.SKIPPING )
                {
                    Routines.Kill( _scrollTag );
                    LivingRoom.ModuleController.instance.OnSkipTutorialSection();
                }
            } );
            // go from right to left
            Vector3 offset = (upperRight-lowerLeft).normalized * 0.25f;
            offset.y = 0;

            Vector3 start = bounds.center + offset;
            Vector3 end = bounds.center - offset;

            Modal_TutorialSpotlight modal = (Modal_TutorialSpotlight) ModalManager.instance.ShowModal( ModalType.TUTORIAL_SPOTLIGHT, cb,
                new Dictionary<string, object>{
                    { "stepKey", AppTutorialStep.SHOP_SWIPE },
                    { "camera", LivingRoom.ModuleModel.instance._mainCamera },
                    { "type", Modal_TutorialSpotlight.AnimType.DRAG },
                    { "bounds", bounds },
                    { "startPos", start },
                    { "endPos", end },
                    { "textSide", Modal_TutorialSpotlight.TutorialTextSide.LEFT },
                    { "textKey", LivingRoomUtils.GetTutorialTranslationKey( AppTutorialStep.SHOP_SWIPE ) }
                } );
            // Runs under _scrollTag so the modal callback can kill it.
            Timing.RunCoroutine( WaitForUserToScroll(modal), _scrollTag );
        }

        private void Teach_CloserLook()
        {

            ButtonHider button = ShopView.instance._hider_lookButtonAccordion;
            // The hidden button is shown instantly just long enough to read its position, then
            // hidden again.
            button.Show( true, 0f, true );
            Vector3 screenPos = LivingRoom.ModuleModel.instance._uiCamera.WorldToScreenPoint( button._buttonRT.position );
            button.Show( false, 0f, true );

            Ray pointerRay = LivingRoom.ModuleModel.instance._uiCamera.ScreenPointToRay( screenPos );
            // Turns that screen point back into a world point 1 unit in front of the UI camera,
            // which becomes the centre of a 0.5 by 0.5 tap target.
            Vector3 screenCenter = pointerRay.GetPoint( 1 );

            Bounds bounds = new Bounds( screenCenter, new Vector3( 0.5f, 0.5f, 0f ) );

            ShopView.instance.AdjustUIForState( ShopModel.instance._viewingMode, AppTutorialStep.CLOSER_LOOK.ToString() );

            ModalCallback cb = new ModalCallback();
            cb.AddListener( delegate( AppModal.Response response, AppModal modal )
            {
                if( response == AppModal.Response.EXITING )
                {
                    // Presses the closer-look button for the player. It then starts the
                    // five-second countdown to the back-button lesson under _tutorialWaitTag, so
                    // StopWaitingForExitButton can cancel it.
                    ShopController.instance.OnHitButton( "closerLook" );
                    Timing.RunCoroutine( Teach_CloserLookBackButtonRoutine(), _tutorialWaitTag );
                } else if( response == AppModal.Response.SKIPPING )
                {
                    LivingRoom.ModuleController.instance.OnSkipTutorialSection();
                }
            } );
            ModalManager.instance.ShowModal( ModalType.TUTORIAL_SPOTLIGHT, cb,
                new Dictionary<string, object>{
                    { "stepKey", AppTutorialStep.CLOSER_LOOK },
                    { "camera", LivingRoom.ModuleModel.instance._uiCamera },
                    { "type", Modal_TutorialSpotlight.AnimType.TAP },
                    { "bounds", bounds },
                    { "entryDelay", 1f },
                    { "textSide", Modal_TutorialSpotlight.TutorialTextSide.LEFT },
                    { "textKey", LivingRoomUtils.GetTutorialTranslationKey( AppTutorialStep.CLOSER_LOOK ) },
                    { "pointingToBottomOfScreen", true }
                } );
        }

        /// <summary>
        /// Does nothing unless the shop tutorial is still active. Setting the ready flag first lets
        /// CanShowBuyUI show the buy UI that the buy lesson points at.
        /// </summary>
        private void OnCompletedExitButtonLesson()
        {
            if( ShopModel.instance._inShopTutorial )
            {
                ShopModel.instance._isReadyToBuyInTutorial = true;
                Teach_BuyGame();
            }
        }

        /// <summary>
        /// Always cancels the pending back-button lesson. If its wait hadn't ended yet and GO_SHOP
        /// can still be consumed, it goes straight to the buy lesson.
        /// </summary>
        public void StopWaitingForExitButton()
        {
            Routines.Kill( _tutorialWaitTag );
            if( !_reachedBackButtonLesson && TutorialTracker.instance.CanConsume( AppTutorialStep.GO_SHOP ) )
            {
                OnCompletedExitButtonLesson();
            }
        }

        private IEnumerator<float> Teach_CloserLookBackButtonRoutine()
        {
            // Waits five seconds, and this is where StopWaitingForExitButton can cancel the
            // lesson.
            yield return Timing.WaitForSeconds( 5 );
            _reachedBackButtonLesson = true;
            
            ButtonHider hider = ShopView.instance._hider_backButtonCloserLook;
            // The back button's position is read as it stands, without the show and hide used for
            // the other buttons.
            Vector3 screenPos = LivingRoom.ModuleModel.instance._uiCamera.WorldToScreenPoint( hider._buttonRT.position );

            Ray pointerRay = LivingRoom.ModuleModel.instance._uiCamera.ScreenPointToRay( screenPos );
            Vector3 screenCenter = pointerRay.GetPoint( 1 );

            Bounds b = new Bounds( screenCenter, new Vector3( 0.5f, 0.5f, 0 ) );

            ModalCallback cb = new ModalCallback();
            cb.AddListener( delegate( AppModal.Response response, AppModal modal )
            {
                if( response == AppModal.Response.EXITING )
                {
                    // Presses back for the player, then moves on to the buy lesson.
                    ShopController.instance.OnHitButton( "back" );
                    OnCompletedExitButtonLesson();
                } else if( response == AppModal.Response.SKIPPING )
                {
                    LivingRoom.ModuleController.instance.OnSkipTutorialSection();
                }
            } );
            ModalManager.instance.ShowModal( ModalType.TUTORIAL_SPOTLIGHT, cb,
                new Dictionary<string, object> {
                    { "stepKey", AppTutorialStep.HIT_BACK_BUTTON },
                    { "camera", LivingRoom.ModuleModel.instance._uiCamera },
                    { "type", Modal_TutorialSpotlight.AnimType.TAP },
                    { "bounds", b },
                    { "entryDelay", 1f },
                    { "textSide", Modal_TutorialSpotlight.TutorialTextSide.RIGHT },
                    { "textKey", LivingRoomUtils.GetTutorialTranslationKey( AppTutorialStep.HIT_BACK_BUTTON ) }
                } );
        }

        public void Complete_Teach_BuyGame()
        {
            if( _teachBuySpotlight != null )
            {
                _teachBuySpotlight.OnCompletedInput( AppModal.Response.EXITING );
            }
        }

        private void Teach_BuyGame()
        {
            // The wait spotlight covers the screen from bottom-centre to the top-right corner. On
            // a 1920x1080 screen that is pixel (960, 0) to pixel (1920, 1080).
            Ray lowerRightRay = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(Screen.width/2f, 0, 0));
            Ray upperRightRay = ShopView.instance._mainCamera.ScreenPointToRay(new Vector3(Screen.width, Screen.height, 0));
            Vector3 lowerLeft = lowerRightRay.GetPoint( 1 );
            Vector3 upperRight = upperRightRay.GetPoint( 1 );

            Bounds bounds = new Bounds( Vector3.Lerp(lowerLeft, upperRight, 0.5f), upperRight-lowerLeft );
            ShopView.instance.AdjustUIForState( ShopModel.instance._viewingMode, AppTutorialStep.BUY_GAME.ToString() );

            ModalCallback cb = new ModalCallback();
            cb.AddListener( delegate( AppModal.Response response, AppModal modal )
            {
                if( response == AppModal.Response.EXITING )
                {
                    // Until the first cartridge is bought, EXITING returns early without clearing
                    // _inShopTutorial or recording GO_SHOP as done.
                    if( !DB.GetPref( DBKey.BOUGHT_FIRST_CART, false ) )
                    {
                        print( "Going to closer look, so didn't do anything at the end of this modal. Will do it again." );
                        return;
                    }
                    ShopModel.instance._inShopTutorial = false;
                    TutorialTracker.instance.CompletedStep( AppTutorialStep.GO_SHOP );
                } else if( response == AppModal.Response.SKIPPING )
                {
                    LivingRoom.ModuleController.instance.OnSkipTutorialSection();
                }
            } );
            AppModal modal = ModalManager.instance.ShowModal( ModalType.TUTORIAL_SPOTLIGHT, cb, 
                new Dictionary<string, object> {
                        { "camera", LivingRoom.ModuleModel.instance._mainCamera },
                        { "type", Modal_TutorialSpotlight.AnimType.WAIT },
                        { "bounds", bounds },
                        { "textSide", Modal_TutorialSpotlight.TutorialTextSide.LEFT },
                        { "stepKey", AppTutorialStep.BUY_GAME },
                        { "textKey", LivingRoomUtils.GetTutorialTranslationKey( AppTutorialStep.BUY_GAME ) }
                    } );
                // Stored so that Complete_Teach_BuyGame can close this spotlight.
                _teachBuySpotlight = (Modal_TutorialSpotlight)modal;
        }
        public void Teach_ChangeCategory()
        {
            // Sets the tutorial flag itself, so this lesson works without the rest of the chain
            // having run.
            ShopModel.instance._inShopTutorial = true;
            ButtonHider button = ShopView.instance._hider_categoryButtons;
            button.Show( true, 0f, true );
            Vector3 screenPos = LivingRoom.ModuleModel.instance._uiCamera.WorldToScreenPoint( button._buttonRT.position );
            button.Show( false, 0f, true );

            // The button's position is measured with the UI camera but turned back into a world
            // point with the main camera, which is the camera this spotlight is given.
            Ray pointerRay = LivingRoom.ModuleModel.instance._mainCamera.ScreenPointToRay( screenPos );
            Vector3 screenCenter = pointerRay.GetPoint( 1 );

            Bounds bounds = new Bounds( screenCenter, new Vector3( 0.5f, 0.35f, 0f ) );

            ShopView.instance.AdjustUIForState( ShopModel.instance._viewingMode, AppTutorialStep.CHANGE_CATEGORY.ToString() );

            ModalCallback cb = new ModalCallback();
            cb.AddListener( delegate( AppModal.Response response, AppModal modal )
            {
                if( response == AppModal.Response.EXITING )
                {
                    // Clears the tutorial flag and records the step as done. It then presses the
                    // category button for the player and marks the shop ready.
                    ShopModel.instance._inShopTutorial = false;
                    TutorialTracker.instance.CompletedStep( AppTutorialStep.CHANGE_CATEGORY );
                    ShopController.instance.OnHitButton( "changeCategory" );
                    ShopController.instance.OnShopReady();
                } else if( response == AppModal.Response.SKIPPING )
                {
                    LivingRoom.ModuleController.instance.OnSkipTutorialSection();
                }
            } );

            ModalManager.instance.ShowModal( ModalType.TUTORIAL_SPOTLIGHT, cb,
                new Dictionary<string, object>{
                    { "stepKey", AppTutorialStep.CHANGE_CATEGORY },
                    { "camera", LivingRoom.ModuleModel.instance._mainCamera },
                    { "type", Modal_TutorialSpotlight.AnimType.TAP },
                    { "bounds", bounds },
                    { "textSide", Modal_TutorialSpotlight.TutorialTextSide.BOTTOM },
                    { "textKey", LivingRoomUtils.GetTutorialTranslationKey( AppTutorialStep.CHANGE_CATEGORY ) }
                } );
        }
    }
}
