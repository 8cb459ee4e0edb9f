/*
 * Names three game phases, MENU, PLAY and FINISHED, numbered 0 to 2.
 */
namespace Chicken
{
    public enum GamePhase
    {
        MENU,
        PLAY,
        FINISHED
    }
}
