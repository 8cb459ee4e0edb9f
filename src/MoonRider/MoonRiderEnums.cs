/*
 * Declares enums for object kinds, moon states and star states, all numbered from 0.
 */
namespace MoonRider
{
    public enum MRObjectType
    {
        STAR,
        HOUSE,
        BG_HOUSE,
        FORE_HOUSE,
        CAR,
        FLOOR,
        CLOUD,
        TREE,
        TELE_UTIL,
        RAND_UTIL,
        TITLE_CLOUDS,
        TITLE_CAR,
        TUTORIAL_BUILDING,
        BIG_CLOUD,
        BENCH,
        /// <summary>
        /// NULL is the last object kind, at 15, so a default MRObjectType reads as STAR rather than
        /// NULL.
        /// </summary>
        NULL
    }

    public enum MoonState
    {
        ALIVE,
        DEAD,
        RESPAWNING
    }

    public enum StarState
    {
        IN_SKY,
        IN_HOUSE,
        COLLECTED,
        COMBINING_THEN_DEATH,
        DIED_WITH_MOON
    }
}
