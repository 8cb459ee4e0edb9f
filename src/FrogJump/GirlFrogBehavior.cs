using UnityEngine;

namespace FrogJump
{
    /// <summary>
    /// The girl frog at home reacts to the last mission: happy after a win, throwing a fit after
    /// a loss. The game holds the frog on the island while she does.
    /// </summary>
    public class GirlFrogBehavior : KTBehavior
    {
        public void Init()
        {
            MissionResult last = FJGameModel.instance.GetLastMissionResult();
            string anim = FJGameModel.instance.UsedSavePoint() ? "throw" : last == MissionResult.WIN ? "happy" : "idle";
            GetComponent<Animator>().SetTrigger(anim);
            FJGameController.instance.OnGirlfrogAnimation(anim);
        }
    }
}
