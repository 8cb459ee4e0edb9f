/// <summary>
/// Defines enums that sit outside any namespace: DBKey lists prefixed keys followed by a long run
/// of GOAL_ keys, and the rest cover devices, scenes, languages, modals, touch and point states,
/// and popups. No member sets an explicit value, so each enum counts up from 0 in declaration
/// order; for example FJ_BestScore is 0, FJ_CurrentMission is 1, and the last key,
/// GOAL_ROOM_ACED_POSITION_MINIGAME, is 126. Any code that stores or compares these by number
/// depends on that order. Appending new members at the end of an enum keeps the numbers of existing
/// members unchanged, while inserting one shifts every later value.
/// </summary>
public enum DBKey
{
    FJ_BestScore,
    FJ_CurrentMission,
    FJ_LastMissionResult,
    FJ_Advice,
    FJ_ComingFromSavedLevel,
    FJ_SkipDemoTimer,
    MR_BestScore,
    MR_SawDedication,
    MR_GoToTutorialLevel,
    MR_CompletedTutorial,
    SU_BestScore,
    TC_FinishedGameBefore,
    TC_GameScore,
    TC_GameResult,
    TC_LogTutorial,
    TC_FirstTimeTutorial,
    DF_BestScore,
    SIG_CONSUME_WELCOME_MODAL,
    SIG_SEE_TUTORIAL,
    R_FAKE_SIGNATURES,
    R_TRANSLATIONS,
    R_SETTINGS,
    R_FURNITURE_SET_FANCY,
    R_FURNITURE_SET_SERIOUS,
    R_FURNITURE_SET_FUN,
    CURRENT_LANGUAGE,
    APP_MINUTES_OPEN,
    APP_INSTALL_TIME,
    APP_ORIGINAL_VERSION,
    APP_LAST_KNOWN_VERSION,
    IAP_RECORDED_PURCHASES,
    COINS_IN_WALLET,
    SIG_USER_PIXEL_CANVAS_STATE,
    SETTINGS_MUSIC_ON,
    LAST_BUILD_TIME,
    OWNED_FURNITURE,
    ROOM_STACK,
    DEBUG_ROOM_STACK,
    DEMO_COMPLETIONS,
    LAST_EXCUSE_TIME,
    CHEAT_HAVE_ALL_FURNITURE,
    FORCE_DEBUG_PURCHASES_ON,
    REVIEW_REQUESTS_MADE,
    LAST_REVIEW_TIME,
    TUTORIAL_STEP_GROUP_,
    SEEN_DEMO_CART_EXPLODE,
    BOUGHT_FIRST_CART,
    DEMO_COMPLETE_COUNT,
    SIGNATURE_HS_SAVED_PARAMS,
    /// <summary>
    /// Every key from GOAL_TEST (value 49) to the end carries the GOAL_ prefix, so the goal keys
    /// form one unbroken run at the tail of the enum.
    /// </summary>
    GOAL_TEST,
    /// <summary>
    /// After GOAL_TEST, the goal keys are grouped by prefix in the order FJ, MR, TC, SU, DF, ROOM.
    /// </summary>
    GOAL_FJ_FIRST_LEVEL_FINISH,
    GOAL_FJ_LAST_LEVEL_FINISH,
    GOAL_FJ_20_POINTS,
    GOAL_FJ_50_POINTS,
    GOAL_FJ_NEW_HOUSE,
    GOAL_FJ_CROC_BOSS,
    GOAL_FJ_EAT_3_BUGS,
    GOAL_FJ_SAW_DANCE,
    GOAL_FJ_HOP_100_TIMES,
    GOAL_FJ_HOP_200_TIMES,
    GOAL_FJ_SWIM_20_TIMES,
    GOAL_FJ_MULT_3_JUMP,
    GOAL_MR_FINISH_TUTORIAL,
    GOAL_MR_WATCH_COMIC_2X,
    GOAL_MR_DIE_5_TIMES_1_GAME,
    GOAL_MR_ALMOST_DIED,
    GOAL_MR_DANGER_FOR_3_SECONDS,
    GOAL_MR_GOT_50,
    GOAL_MR_GOT_100,
    GOAL_MR_GOT_150,
    GOAL_MR_GOT_200,
    GOAL_MR_SURPRISE_5_BIRDS,
    GOAL_MR_GOT_1000_TOTAL,
    GOAL_MR_FINISHED_FANTASY,
    GOAL_TC_EASY_START,
    GOAL_TC_EASY_FINISH,
    GOAL_TC_HARD_START,
    GOAL_TC_HARD_FINISH,
    GOAL_TC_FINISH_LEVEL_ONE_HEART,
    GOAL_TC_WIN_FIRST_ROUND,
    GOAL_TC_ONLY_SUPER_HITS,
    GOAL_TC_NOT_HIT_IN_LEVEL,
    GOAL_TC_600_POINTS,
    GOAL_TC_PLAY_THREE_TIMES,
    GOAL_TC_DESTROYED_10_ITEMS,
    GOAL_SU_FINISHED_TUTORIAL,
    GOAL_SU_FINISHED_PUZZLE_6_SECONDS_TOTAL,
    GOAL_SU_FINISHED_PUZZLE_2_SECONDS_LEFT,
    GOAL_SU_NO_MISPLACEMENTS,
    GOAL_SU_FINISHED_1_PUZZLE,
    GOAL_SU_FINISHED_5_PUZZLES,
    GOAL_SU_FINISHED_10_PUZZLES,
    GOAL_SU_FINISHED_15_PUZZLES,
    GOAL_SU_3_STARTUPS,
    GOAL_SU_FINISHED_FAILED_PUZZLE,
    GOAL_SU_GOT_OVER_60_SECONDS,
    GOAL_DF_BEAT_LEVEL_1,
    GOAL_DF_BEAT_LEVEL_5,
    GOAL_DF_BEAT_LEVEL_15,
    GOAL_DF_BEAT_LEVEL_25,
    GOAL_DF_BEAT_LEVEL_40,
    GOAL_DF_WON_TRICKY_LEVEL_LAST_SECOND,
    GOAL_DF_WON_TRICKY_LEVEL_EASILY,
    GOAL_DF_BEE_HIT,
    GOAL_DF_GET_EVERY_HAT,
    GOAL_DF_HIT_TWO_WRONG_STILL_WON,
    GOAL_DF_PLAYED_5_TIMES,
    GOAL_ROOM_SETTINGS_VIEW,
    GOAL_ROOM_SIGNATURE_CREATE,
    GOAL_ROOM_SIGNATURE_CREATE_3X,
    GOAL_ROOM_PLACE_1_FURNITURE,
    GOAL_ROOM_PLACE_3_FURNITURE,
    GOAL_ROOM_BUY_2_FURNITURE,
    GOAL_ROOM_ENTER_SHOP,
    GOAL_ROOM_MINIGAME_MAX_POWER,
    GOAL_ROOM_PLAY_10_GAMES,
    GOAL_ROOM_INSPECT_3_ITEMS,
    GOAL_ROOM_CHANGE_LANGUAGE_3X,
    GOAL_ROOM_TAPPED_COUCH_COIN,
    GOAL_ROOM_LOOKED_OUTSIDE_30_SECS,
    GOAL_ROOM_DEMOS_COMPLETED_1,
    GOAL_ROOM_DEMOS_COMPLETED_2,
    GOAL_ROOM_DEMOS_COMPLETED_3,
    GOAL_ROOM_DEMOS_COMPLETED_4,
    GOAL_ROOM_ACED_BLOW_MIC_MINIGAME,
    GOAL_ROOM_ACED_ANGLE_MINIGAME,
    GOAL_ROOM_ACED_POSITION_MINIGAME
}

/// <summary>
/// UNKNOWN is last, at 14, so a zero-initialized DeviceType reads as the first member rather than
/// UNKNOWN.
/// </summary>
public enum DeviceType
{
    APPLE_IPAD_PORTRAIT,
    APPLE_IPAD_LANDSCAPE,
    APPLE_IPHONE_LANDSCAPE,
    APPLE_IPHONE_PORTRAIT,
    APPLE_IPHONE_X_LANDSCAPE,
    APPLE_IPHONE_X_PORTRAIT,
    APPLE_IPHONE_XR_LANDSCAPE,
    APPLE_IPHONE_XR_PORTRAIT,
    APPLE_IPAD_11_LANDSCAPE,
    APPLE_IPAD_11_PORTRAIT,
    ANDROID_3_2,
    ANDROID_8_5,
    ANDROID_5_3,
    ANDROID_16_10,
    UNKNOWN
}

/// <summary>
/// NONE is 0, so an unset GameScene reads as NONE; Chicken, the last member, is 16.
/// </summary>
public enum GameScene
{
    NONE,
    Splash,
    Loading,
    LivingRoom,
    Signature,
    Credits,
    MoonRide,
    FrogJump,
    Sudoku,
    DinoFinderTitle,
    DinoFinder,
    TroubleCat,
    TroubleCatGameOver,
    CatchMe,
    PingPong,
    Ixnenex,
    Chicken
}

/// <summary>
/// Three levels listed from HIGH down to LOW, numbered 0 to 2.
/// </summary>
public enum LangDensity
{
    HIGH,
    MED,
    LOW
}

/// <summary>
/// The order here differs from GameScene, so converting between the two by number would mismatch;
/// for example, SUDOKU is 0 here while GameScene 0 is NONE.
/// </summary>
public enum LivingRoomGame
{
    SUDOKU,
    MOONRIDE,
    FROGJUMP,
    DINOFINDER,
    TROUBLECAT
}

/// <summary>
/// The four MEOW variants come first (0 to 3), followed by three pause members (4 to 6).
/// </summary>
public enum MeowPhoneme
{
    MEOW,
    MEOW_QUESTION,
    MEOW_EXCLAMATION,
    MEOW_DECLARATION,
    WORD_PAUSE,
    SHORT_PAUSE,
    LONG_PAUSE
}

/// <summary>
/// NONE is 0, so a default MissionResult means no result rather than a win or a loss.
/// </summary>
public enum MissionResult
{
    NONE,
    WIN,
    LOSE
}

/// <summary>
/// GOALS is 0, so a default ModalType reads as GOALS rather than as an empty value;
/// PURCHASE_INIT_MESSAGES is 18.
/// </summary>
public enum ModalType
{
    GOALS,
    HIGH_SCORE,
    PAUSE_MENU,
    SIGNATURE_WELCOME,
    SETTINGS_MENU,
    ROOM_TUTORIAL_YES_NO,
    PLAY_NEW_GAME_YES_NO,
    PLACE_FURNITURE_NOW_YES_NO,
    ACHIEVEMENT,
    TWIRLER,
    COIN_SHOP,
    REMOVE_FURNITURE_YES_NO,
    CANNOT_PLACE_YES_NO,
    DEMO_TIMER,
    DEMO_EXIT,
    RANDOM_EXCUSE,
    TUTORIAL_SPOTLIGHT,
    REVIEW_FUNNEL,
    PURCHASE_INIT_MESSAGES
}

public enum PPTouchState
{
    DOWN,
    TOUCHING,
    UP,
    CANCEL
}

public enum PlayerSide
{
    LEFT,
    RIGHT
}

/// <summary>
/// PLAYING is 4, with four values before it and two after, so a default PointState is OUT_OF_BOUNDS
/// rather than PLAYING.
/// </summary>
public enum PointState
{
    OUT_OF_BOUNDS,
    TOO_MANY_BOUNCES,
    BOUNCE_YOUR_SIDE,
    BALL_HIT_NET,
    PLAYING,
    WINNER,
    ACE
}

/// <summary>
/// UNSEEN is 0, so an unset PopupState reads as UNSEEN.
/// </summary>
public enum PopupState
{
    UNSEEN,
    SHOWING,
    SEEN
}

/// <summary>
/// NONE is 0, and the language members run from EN at 1 to NL at 10.
/// </summary>
public enum TLanguage
{
    NONE,
    EN,
    ES,
    RU,
    JA,
    ZH_HANS,
    ZH_HANT,
    KO,
    DE,
    FR,
    NL
}
