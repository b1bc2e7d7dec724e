/*
 * Declares the game's shared enumerations for AI and car kinds, camera and control modes, audio
 * cues, reward cases, coin transactions, customization, daily rewards and free offers.
 */
using UnityEngine;


public enum AIType
{
	NORMAL,
	LONG,
	POLICE,
	RACER
}

public enum AccelerationMode
{
	MANUEL,
	AUTO
}

public enum AudioType
{
	SMALL_HORN,
	MEDIUM_HORN,
	BIG_HORN,
	COIN_COUNTING,
	UI_POPUP,
	UI_PURCHASE,
	UI_SPRAY,
	UI_WRENCH,
	UI_STICKER,
	UI_SMALL_WIN,
	UI_MEDIUM_WIN,
	UI_BIG_WIN,
	UI_CAR_WIN,
	UI_TIRE_WIN,
	UI_TICKET_SMALL,
	UI_TICKET_BIG,
	UI_MINIGAMETICK,
	UI_HIGHSCORE,
	UI_CLOCK,
	UI_CLICK,
	COIN_COUNTING_LONG,
	AUDIENCE_WIN,
	AUDIENCE_LOSE,
	UI_PASSBY,
	NEAR_PASS
}

public enum CameraMode
{
	TOP,
	BACK,
	HOOD,
	INTERIOR,
	NONE
}

public enum CameraType
{
	HOME,
	CARS,
	VIEW,
	TIRES,
	PLATE,
	WINDOW,
	PARTS,
	TOOLS,
	TV,
	BOARD,
	PANO,
	DOOR
}

/// <summary>
/// Unity stores enum fields by their integer value, so inserting or reordering members here changes
/// what saved values mean.
/// </summary>
[System.Serializable]
public enum CarGroups
{
	A,
	B,
	C,
	D,
	E
}

public enum CarStatus
{
	BLINKING,
	CRASHED,
	SMALL_HIT,
	NORMAL
}

public enum CarType
{
	PLAYER,
	RACER,
	OPPONENT
}

/// <summary>
/// DRAW takes 0 ahead of the part kinds, so ENGINE is 1 and CALIPER is 12.
/// </summary>
public enum CardTypes
{
	DRAW,
	ENGINE,
	ECU,
	GEARBOX,
	TIRE,
	TURBO,
	NITRO,
	PAINT,
	DECAL,
	RIM,
	WINDOW,
	NEON,
	CALIPER
}

public enum CaseObtainingTypes
{
	FIRST,
	FREE,
	RACEPRIZE,
	GAMEPRIZE,
	PURCHASECOIN,
	PURCHASEGOLD,
	PURCHASECASH
}

/// <summary>
/// Underlying values run 0 to 3 in this order, so Uncommon is 1 and Legendary is 3.
/// </summary>
public enum CasePieceFrequency
{
	Rare,
	Uncommon,
	Epic,
	Legendary
}

public enum CaseTypes
{
	BRONZE,
	SILVER,
	GOLD,
	EXTREME
}

/// <summary>
/// Values run from UPGRADE at 0 to PURCHASE at 16; appending new kinds at the end keeps existing
/// values unchanged.
/// </summary>
public enum CoinTransactionType
{
	UPGRADE,
	CARPURCHASE,
	PUSH,
	DAILYBONUS,
	ADPURCHASE,
	QUEST,
	MULTIPLAYERBET,
	SINGLEPLAYER,
	GARAGEITEM,
	CARUPGRADE,
	LEVELPURCHASE,
	MINIGAME,
	MULTIPLAYERWIN,
	PROMOTION,
	STARTERPACK,
	FREEOFFER,
	PURCHASE
}

public enum CollisionType
{
	NONE,
	LEFT,
	RIGHT,
	FRONT,
	BACK
}

public enum ColorType
{
	Glossy,
	Metallic,
	Mate,
	Chrome,
	Iridescent
}

public enum ControlMode
{
	GYRO_AUTO,			// Auto
	GYRO_MANUEL,		// Manual
	STEERING_WHEEL,		// Steering wheel
	BUTTONS,			// Buttons
	JOYSTICK			// Joystick
}

public enum CrashType
{
	FRONT,
	BACK,
	LEFT,
	RIGHT
}

public enum CustomizeType
{
	PAINT,
	DECAL,
	TIRE,
	WINDOW,
	CALIPER,
	NEON,
	PLATE
}

/// <summary>
/// Coin, gold and case rewards take values 0 to 2, 3 to 5 and 6 to 7, in that order.
/// </summary>
public enum DailyRewardType
{
	DT_SMALLCOIN,
	DT_MEDIUMCOIN,
	DT_BIGCOIN,
	DT_SMALLGOLD,
	DT_MEDIUMGOLD,
	DT_BIGGOLD,
	DT_SILVERCASE,
	DT_GOLDCASE
}

public enum DashboardType
{
	Speed,
	Rpm,
	Gear,
	Distance
}

public enum DecalType
{
	Stripe,
	Sticker,
	Wrap,
	Window,
	Tire
}

public enum FreeOfferType
{
	FBLIKE,
	SIGNIN,
	RATE,
	APP,
	MAIL,
	VIDEO,
	TWITTER
}
