/// <summary>
/// Numbered app tutorial steps, from room setup through games, shop, settings and furniture to the
/// goals button, with NONE as zero.
/// </summary>
public enum AppTutorialStep : int
{
	NONE = 0,
	ROOM_SETUP = 1,
	GO_GAMES_1 = 2,
	TOUCH_GAME_1 = 3,
	GO_GAMES_2 = 4,
	TOUCH_GAME_2 = 5,
	TOUCH_PAUSE_MENU = 6,
	GO_SHOP = 7,
	SHOP_SWIPE = 8,
	CLOSER_LOOK = 9,
	HIT_BACK_BUTTON = 10,
	BUY_GAME = 11,
	CHANGE_CATEGORY = 12,
	SETTINGS_MENU = 13,
	FURNITURE_BOX = 14,
	PLACE_FURNITURE = 15,
	GOALS_BUTTON = 16
}
