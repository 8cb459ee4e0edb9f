/*
 * Sets up the player and the camera, then frames the camera every frame. While aiming, it frames
 * the player together with the predicted landing point. Otherwise it frames the player alone. The
 * zoom speed is faster (0.1) while aiming and slow (0.005) otherwise, and the controller's input
 * calls switch between the two.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenex
{
    public class VAView : SingletonKTBehavior<VAView>
    {
        float _zoomInLerp = 0.005f, _zoomOutLerp = 0.1f;
        CameraFollowPlayer _cameraFollowPlayer;
        JumpingCharacter _player;
        string _tag;

        public void Init()
        {
            _tag = Routines.GetTag(this, "vavi");
            _player = GameObject.Find("Player").GetComponent<JumpingCharacter>();
            _player.Init();
            
            _cameraFollowPlayer = GameObject.Find("Main Camera").GetComponent<CameraFollowPlayer>();
            _cameraFollowPlayer.Init();
            // The same point passed twice gives a distance of 0, so the camera starts centered on
            // the player at the smallest size in its range.
            _cameraFollowPlayer.ShowPoints(_player.transform.position, _player.transform.position);
            _cameraFollowPlayer.SetLerpSpeed(_zoomInLerp);
            
            Timing.RunCoroutine(TimeUtils.DoUpdate(OnEveryFrame, this), _tag);
            
        }

        public void OnEveryFrame()
        {
            var startPosition = _player.transform.position;
            // The landing point comes from the player's path view, so it only differs from the
            // start when a path is being shown.
            var endPosition = VAModel.instance._isAimingJump ? _player.GetLandingPosition() : startPosition;
            _cameraFollowPlayer.ShowPoints(startPosition, endPosition);
        }

        public void OnPlayerStartJumpingInput()
        {
            _cameraFollowPlayer.SetLerpSpeed(_zoomOutLerp);
        }

        public void OnPlayerFinishJumpingInput()
        {
            _cameraFollowPlayer.SetLerpSpeed(_zoomInLerp);
        }
    }
    
}
