/*
 * Starts the jump scene by initializing VAModel and then VAView, with null parameters when run
 * from Start. It passes jump input along by setting VAModel's _isAimingJump flag before telling
 * the view.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenex
{
    public class VAController : SingletonKTBehavior<VAController>
    {

        void Start()
        {
            Begin(null);
        }
        public void Begin(SceneChangeParams scp)
        {
            // The model must be initialized first. VAView.Init initializes the player, whose
            // per-frame update calls CanStartJump, and that depends on the EventSystem that the
            // model finds.
            VAModel.instance.Init(scp);
            VAView.instance.Init();
        }

        public void OnPlayerStartJumpingInput()
        {
            VAModel.instance._isAimingJump = true;
            VAView.instance.OnPlayerStartJumpingInput();
        }

        public void OnPlayerFinishJumpingInput()
        {
            VAModel.instance._isAimingJump = false;
            VAView.instance.OnPlayerFinishJumpingInput();
        }

    }
}
