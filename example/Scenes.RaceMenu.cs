// The race menu's part of the menu scene: RacingController (kept across scenes), the race pages (crews, a crew's
// race map, race info with the race editor, free mode), the loading screen, and the MAP screen with the level
// carousel and the custom race panel.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the race menu's objects: RacingController at the scene root, then RaceMenuManager and
	/// LoadingController under the canvas, and MapController among the screens; each fill lambda
	/// runs right after its component is added, so the fields are set before the next object is
	/// made.
	/// </summary>
	static partial void RaceMenu(Transform canvas, Transform screens)
	{
		// Blank art named after what it shows; toggles in a ToggleGroup on the holder, the one turned on reporting its name.
		Sprite Blank(string name) { Sprite s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero); s.name = name; return s; }
		// Only a toggle turning on calls picked, so a switch in the group yields one call: tapping
		// rain while open is on calls picked("rain"), and open turning off is ignored.
		void Picked(GameObject holder, Toggle[] toggles, Action<string> picked)
		{
			Group(holder.AddComponent<ToggleGroup>(), toggles);
			foreach (Toggle t in toggles) t.onValueChanged.AddListener(on => { if (on) picked(t.name); });
		}
		// The listener is added last, so changed only hears value changes made after the bounds
		// are set.
		Slider Range(string name, Transform parent, float min, float max, UnityAction<float> changed)
		{
			Slider s = UI<Slider>(name, parent);
			s.minValue = min;
			s.maxValue = max;
			s.onValueChanged.AddListener(changed);
			return s;
		}
		// The value label and the minus and plus buttons become children of the Numerator's own
		// object, and the buttons are wired to its Decrease and Increase; changed is attached
		// after the bounds, as in Range.
		Numerator Counter(string name, Transform parent, float min, float max, UnityAction<float> changed)
		{
			return Add<Numerator>(name, parent, n =>
			{
				n.minValue = min;
				n.maxValue = max;
				n.valueLabel = UI<Text>("value", n.transform);
				Button("minus", n.transform, n.Decrease);
				Button("plus", n.transform, n.Increase);
				n.onValueChanged.AddListener(changed);
			});
		}
		// Mode names in the order the sprite fields below take them: index 0 is normal and index 6
		// is boss.
		string[] modes = { "normal", "nitro", "notraffic", "nocrash", "timed", "elimination", "boss" };

		// No parent is given, so the object sits at the scene root and is not built as a UI
		// object.
		Add<RacingController>("RacingController");
		Add<RaceMenuManager>("RaceMenu", canvas, menu =>
		{
			Transform m = menu.transform;
			menu.energyManager = canvas.Find("Energy").GetComponent<EnergyManager>();
			// Each mode gets its own blank sprite named after it, so a sprite's name shows which
			// mode field holds it.
			Sprite[] icons = modes.Select(Blank).ToArray();
			menu.raceNormalSprite = icons[0]; menu.raceNitroSprite = icons[1]; menu.raceNoTrafficSprite = icons[2]; menu.raceNoCrashSprite = icons[3];
			menu.raceTimedSprite = icons[4]; menu.raceEliminationSprite = icons[5]; menu.raceBossSprite = icons[6];
			menu.raceLineNormal = Blank("line");
			menu.raceLineDotted = Blank("dotted");

			// The crew list
			menu.gangsGO = Object("gangs", m, true);
			menu.gangsScroll = UI<ScrollRect>("scroll", menu.gangsGO.transform);
			menu.gangsListParent = Object("list", menu.gangsScroll.transform, true);
			menu.gangItemPrefab = Resources.Load<GameObject>("Views/GangItem");

			// A crew's race map: points on the map background, the ring on the current one
			menu.gangRacesGO = Object("races", m, true);
			menu.racesScroll = UI<ScrollRect>("scroll", menu.gangRacesGO.transform);
			// The scroll is as wide as the screen at the moment the scene is built, and 600 high.
			menu.racesScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, 600);
			menu.mapBg = UI<RectTransform>("map", menu.racesScroll.transform);
			menu.gangRacesParent = Object("points", menu.mapBg, true);
			menu.mapRing = UI<Image>("ring", menu.mapBg).rectTransform;
			menu.gangRaceItemPrefab = Resources.Load<GameObject>("Views/GangRaceItem");
			menu.gangBossItemPrefab = Resources.Load<GameObject>("Views/GangBossItem");

			// Race info over the map: mode, costs, car list, rewards, requirement, start; the race editor
			Transform info = (menu.raceInfoGO = Object("raceInfo", m, true)).transform;
			menu.raceInfoIcon = UI<Image>("icon", info);
			menu.raceInfoTitle = UI<Text>("title", info);
			menu.raceInfoDesc = UI<Text>("desc", info);
			menu.raceInfoFuel = UI<Text>("fuel", info);
			menu.raceInfoEnergy = UI<Text>("energy", info);
			menu.carListParent = Object("cars", info, true);
			menu.carItemPrefab = Resources.Load<GameObject>("Views/CarItem");
			Transform rewards = (menu.rewardsGO = Object("rewards", info, true)).transform;
			// Three reward slots, card, coin and xp, each get a value Text; only card also gets an
			// icon, on the next line.
			foreach (string reward in new[] { "card", "coin", "xp" }) UI<Text>("value", Object(reward, rewards, true).transform);
			UI<Image>("icon", rewards.Find("card"));
			UI<Text>("value", (menu.requirementsGO = Object("requirements", info, true)).transform);
			menu.raceInfoRaceButton = Button("raceButton", info, menu.RaceButtonClicked).gameObject;
			menu.raceInfoFuelButton = Button("fuelButton", info, menu.FuelButtonClicked).gameObject;
			menu.raceInfoEnergyButton = Button("energyButton", info, menu.EnergyButtonClicked).gameObject;
			// Created inactive, as is locked, so neither shows until it is turned on.
			menu.raceInfoCompleted = Object("completed", info, true, false);
			menu.raceInfoLocked = Object("locked", info, true, false);
			// The editor hangs under the race info, which is under the canvas, so it is built as a
			// UI object; its tool window starts inactive.
			Add<RacesEditorController>("editor", info, editor =>
			{
				Button("edit", editor.transform, editor.OnEditButtonClicked);
				Transform w = (editor.toolWindow = Object("window", editor.transform, true, false)).transform;
				editor.racingMode = UI<InputField>("mode", w);
				editor.racers = UI<InputField>("racers", w);
				editor.difficulty = UI<InputField>("difficulty", w);
				editor.trafficRate = UI<InputField>("trafficRate", w);
				editor.distance = UI<InputField>("distance", w);
				editor.time = UI<InputField>("time", w);
				editor.lostRaceCount = UI<InputField>("lostRaceCount", w);
				editor.trafficMobility = UI<InputField>("trafficMobility", w);
				Button("update", w, editor.OnUpdateButtonClicked);
				Button("close", w, editor.OnCloseButtonClicked);
			});

			// Free mode, and the multiplayer button beside its start button
			Transform free = (menu.freeModeInfo = Object("freeMode", m, true)).transform;
			menu.freeModeCarListParent = Object("cars", free, true);
			menu.freeModeHighscore = UI<Text>("highscore", free);
			menu.freeModeRaceButton = Button("raceButton", free, menu.FreeModeButtonClicked).gameObject;
			// The multiplayer button is not stored in a field; only its click handler ties it to
			// the menu.
			Button("multiplayer", free, menu.MultiplayerButtonClicked);
		});

		Add<LoadingController>("Loading", canvas, loading =>
		{
			// Both the loading and racing containers start inactive, so the screen shows neither
			// until one is turned on.
			loading.loadingContainer = Object("loading", loading.transform, true, false);
			Transform racing = (loading.racingContainer = Object("racing", loading.transform, true, false)).transform;
			// Only the title object goes into a field; its title, desc and icon children are not
			// stored.
			Transform title = (loading.title = Object("title", racing, true)).transform;
			UI<Text>("title", title);
			UI<Text>("desc", title);
			UI<Image>("icon", title);
			loading.racersParent = Object("racers", racing, true);
			loading.racerItemPrefab = Resources.Load<GameObject>("Views/RacerItem");
			// A second set of blank sprites, separate objects from the menu's, in the same mode
			// order; indices 0 to 5 fill the six fields here, and index 6, boss, is not assigned.
			Sprite[] icons = modes.Select(Blank).ToArray();
			loading.raceNormalSprite = icons[0]; loading.raceNitroSprite = icons[1]; loading.raceNoTrafficSprite = icons[2];
			loading.raceNoCrashSprite = icons[3]; loading.raceTimedSprite = icons[4]; loading.raceEliminationSprite = icons[5];
		});

		// The MAP screen: one card per level in a snapping carousel, and the custom race panel
		Add<MapController>("MAP", screens, map =>
		{
			Transform t = map.transform;
			ScrollRect levels = UI<ScrollRect>("levels", t);
			levels.content = UI<RectTransform>("content", levels.transform);
			// The content holds four 640-wide slots, 2560 by 600.
			levels.content.sizeDelta = new Vector2(4 * 640, 600);
			// Each level card is centred in a slot by its enum value: value 0 lands at x 320, and
			// value 3 at 320 + 1920 = 2240, the middle of the fourth slot.
			foreach (LevelType level in Enum.GetValues(typeof(LevelType)))
				Add<ScrollElement>(level.ToString(), levels.content, e => { e.levelType = level; e.GetComponent<RectTransform>().anchoredPosition = new Vector2(320 + 640 * (int)level, 0); });
			levels.gameObject.AddComponent<ScrollSnap>();

			// The customize controller sits on the MAP object itself rather than on a child; its
			// container box starts inactive, so only the custom button shows.
			CustomizeUIController c = map.gameObject.AddComponent<CustomizeUIController>();
			Button("custom", t, c.display);
			Transform box = (c.container = Object("customize", t, true, false)).transform;
			Button("mode", box, c.openModeSelect);
			c.modeList = Object("modes", box, true);
			// The mode toggles report their names, free through timed, to raceModeChanged, one
			// switch at a time through Picked.
			Picked(c.modeList, new[] { "free", "normal", "nitro", "notraffic", "nocrash", "elimination", "timed" }.Select(n => UI<Toggle>(n, c.modeList.transform)).ToArray(), c.raceModeChanged);
			c.rightTitle = UI<Text>("rightTitle", box);
			c.modeLabel = UI<Text>("modeLabel", box);
			c.modeComment = UI<Text>("modeComment", box);
			c.modeIcon = UI<Image>("modeIcon", box);
			// The mode icons are blank sprites in their own order, free, normal, nocrash, nonitro,
			// notraffic, elimination, timed, which differs from the toggle list above.
			c.modeIcons = new[] { "free", "normal", "nocrash", "nonitro", "notraffic", "elimination", "timed" }.Select(Blank).ToArray();
			c.prizeTitle = UI<Text>("prizeTitle", box);
			c.prizeText = UI<Text>("prize", box);
			Transform weather = Object("weather", box, true).transform;
			// The three weather toggles are stored in their fields inside the array initializer
			// and report open, rain or snow to weatherChanged.
			Picked(weather.gameObject, new[] { c.weatherOpen = UI<Toggle>("open", weather), c.weatherRain = UI<Toggle>("rain", weather), c.weatherSnow = UI<Toggle>("snow", weather) }, c.weatherChanged);
			// All three traffic sliders run from 0 to 1.
			c.trafficRateSlider = Range("trafficRate", box, 0, 1, c.trafficRateChanged);
			c.trafficSpeedSlider = Range("trafficSpeed", box, 0, 1, c.trafficSpeedChanged);
			c.trafficMobilitySlider = Range("trafficMobility", box, 0, 1, c.trafficMobilityChanged);
			// The police counter runs from 0 to 10.
			c.policeRateNumerator = Counter("police", box, 0, 10, c.policeRateChanged);
			Transform lanes = (c.laneSettings = Object("lanes", box, true)).transform;
			Group(c.laneSettings.AddComponent<ToggleGroup>(), c.oneWayRow = UI<Toggle>("oneway", lanes), c.twoWayRow = UI<Toggle>("twoway", lanes));
			// Only the one-way toggle has a listener; because the two share a group, turning
			// two-way on turns one-way off, so laneModeChanged receives false for two-way and true
			// for one-way.
			c.oneWayRow.onValueChanged.AddListener(c.laneModeChanged);
			// The racing settings and each of its four rows are built inactive.
			Transform racing = (c.racingSettings = Object("racing", box, true, false)).transform;
			Transform row = (c.raceDifficultyRow = Object("difficulty", racing, true, false)).transform;
			c.raceDifficultySlider = Range("slider", row, 0, 1, c.raceDifficultyChanged);
			row = (c.raceRacerCountRow = Object("racers", racing, true, false)).transform;
			// Between one and five racers.
			c.racerCountNumerator = Counter("count", row, 1, 5, c.racerCountChanged);
			row = (c.raceDistanceRow = Object("distance", racing, true, false)).transform;
			c.raceDistanceLabel = UI<Text>("label", row);
			// Distance runs from 1 to 20 and time from 10 to 600, each with a label beside its
			// slider.
			c.raceDistanceSlider = Range("slider", row, 1, 20, c.raceDistanceChanged);
			row = (c.raceTimeRow = Object("time", racing, true, false)).transform;
			c.raceTimeLabel = UI<Text>("label", row);
			c.raceTimeSlider = Range("slider", row, 10, 600, c.raceTimeChanged);
			Button("start", box, c.buttonStartClicked);
			Button("close", box, c.buttonCloseClicked);
		});
	}
}
