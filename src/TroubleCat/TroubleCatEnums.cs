/*
 * Declares enums for the forced-beaten choice, game modes, level results, swipe input phases and
 * swipe reasons.
 */
namespace TroubleCat
{
    public enum ForceBeaten
    {
        YES,
        NO,
        FROM_DB
    }

    public enum GameState
    {
        MENU,
        GAME,
        QUICK_FIRST_LEVEL,
        QUICK_LAST_LEVEL,
        TUTORIAL
    }

    public enum LevelResult
    {
        WON,
        WON_GAME,
        LOST,
        IN_PROGRESS
    }

    public enum SwipeInputPhase
    {
        READY,
        SWIPING,
        FINISHED,
        /// <summary>
        /// NONE is last, at 3, so a default SwipeInputPhase reads as READY rather than NONE.
        /// </summary>
        NONE
    }

    public enum SwipeReason
    {
        ATTACK,
        HIDE
    }
}
