/*
 * Declares enums for object kinds, animation states, two input styles and location states; every
 * member takes its default number, so PLATFORM, STATIC, FREE and STARTING are each 0.
 */
namespace FrogJump
{
    public enum FJObjectType
    {
        PLATFORM,
        FLY,
        ROCK,
        REED,
        MIDDLE_LILY,
        FOREST,
        CLOUD
    }

    public enum FrogAnimState
    {
        STATIC,
        UPJUMP,
        MIDJUMP,
        LANDING,
        SWIMMING,
        IDLING
    }

    public enum FrogInputStyle
    {
        FREE,
        SIMPLE
    }

    public enum FrogLocationState
    {
        STARTING,
        POND,
        PLATFORM,
        AIRBORNE,
        FINISHED
    }
}
