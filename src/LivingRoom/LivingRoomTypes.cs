/*
 * Declares enums for the room: minigame kinds, furniture sizes, observable kinds, attach
 * positions, room and visitor states, and starting and weather styles. Every member takes its
 * default number, counting from 0.
 */
namespace LivingRoom
{
    /// <summary>
    /// NONE is last, at 3, so a default ConsoleMinigameType reads as POSITION_AIM rather than NONE.
    /// </summary>
    public enum ConsoleMinigameType
    {
        POSITION_AIM,
        ANGLE_AIM,
        BLOW_MIC,
        NONE
    }

    public enum FurnitureSize
    {
        LARGE,
        MEDIUM,
        SMALL
    }

    public enum ObservableType
    {
        SHOP,
        ITEM,
        GAME,
        SHORTCUT
    }

    public enum RoomItemAttachType
    {
        ATTACH_WALL,
        ATTACH_FLOOR,
        FLOOR,
        TABLE,
        WALL
    }

    public enum RoomStateType
    {
        VISITOR,
        SHOP,
        FURNITURE,
        CONSOLE,
        INTRO,
        INTRO_END
    }

    /// <summary>
    /// NONE is again last, at 3, so a default StartingFurnitureStyle reads as SERIOUS.
    /// </summary>
    public enum StartingFurnitureStyle
    {
        SERIOUS,
        FUN,
        FANCY,
        NONE
    }

    public enum StartingWallStyle
    {
        GREEN,
        GRAY,
        PINK,
        BLUE,
        YELLOW,
        BEIGE
    }

    public enum VisitorState
    {
        ON_TRACK,
        OBSERVING_ITEM,
        HEARING_EXCUSE,
        IN_TUTORIAL
    }

    public enum WeatherDecorationStyle
    {
        RAINING,
        SNOWING,
        SUNNY,
        AUTUMN
    }
}
