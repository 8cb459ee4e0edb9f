/*
 * Declares environment kinds, with NONE as the last value, and three item states.
 */
namespace DinoFinder
{
    public enum EnvironmentType
    {
        DINO,
        FISH,
        FLOWERS,
        Snow,
        NONE
    }

    public enum ItemState
    {
        TRAVELLING,
        EATING,
        SELECTED
    }
}
