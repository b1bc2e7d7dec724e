/*
 * Drives the garage and its upgrade, customization, fuel and car-view screens through typed
 * command lines and checks labels, prefs, coins and the materials of the loaded car. Garage runs
 * its lines in the menu before opening the garage, so prefs written there are in place when the
 * garage reads them. Find, Body and Paint read the live scene: a component by path, the body
 * material of a loaded car model, and a colour from the car list. A restart is modelled by passing
 * one session's prefs to a new Play.Menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
	/// <summary>
	/// Path prefixes for the garage and its sub-screens; the command lines and Find are built from
	/// them.
	/// </summary>
	const string G = "Canvas/Garage/", U = G + "Upgrade/", C = G + "Customization/", Cart = C + "ShopCart/", Top = "Canvas/TopMenu/container/";

	// A new player in the garage, after the given typed lines have run in the menu.
	static Play Garage(params string[] lines)
	{
		var play = Play.Menu();
		play.Run(lines);
		// The garage opens only after the given lines, and 0.1 s lets it lay out its lists.
		play.Run("tap MenuController.DisplayScreen GARAGE true Cases", "wait 0.1");
		return play;
	}

	/// <summary>
	/// GameObject.Find gives null for a path that matches nothing, so a wrong path fails the test
	/// at GetComponent.
	/// </summary>
	static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }
	/// <summary>
	/// The shared material of the body of the loaded model, as the garage instantiates it under
	/// GarageRoom/cars.
	/// </summary>
	static Material Body(string model) { return Find<MeshRenderer>("GarageRoom/cars/" + model + "(Clone)/body").sharedMaterial; }
	static Color Paint(int index) { return AllCarsController.instance.allBodyColors[index].baseColor; }

	[Fact]
	public void ListsEveryOwnedCarAndLoadsTheSelectedOneWithItsSavedLook()
	{
		using (var play = Play.Menu())
		{
			// A car lent while the menu is open joins the list.
			play.Run("tap PlayerPrefs.SetInt carCurrentBodyColor_coupe 4", "tap PlayerPrefs.SetInt carCurrentBodyDecal_coupe 2", "tap PlayerPrefs.SetInt fuel_coupe 5",
				"push {\"freeCar\":\"coupe\",\"freeDuration\":7200}", "tap MenuController.DisplayScreen GARAGE true Cases", "wait 0.1");
			string coupe = G + "CarList/container/coupe/";
			Assert.Equal(3, GameObject.Find(G + "CarList/container").transform.childCount);
			// Beside the default hatch, the lent coupe's row shows its name, a rank of 255 and the
			// 5 of fuel saved for it.
			Assert.Equal("Hatch|Coupe|255|5", play.Lines("text " + G + "CarList/container/hatch/Name", "text " + coupe + "Name", "text " + coupe + "PRank/value", "text " + coupe + "Fuel/value"));
			Assert.Same(AllCarsController.instance.classIcons[(int)CarGroups.B], Find<Image>(coupe + "Class").sprite);
			// Stars 1, 4 and 5 of the coupe's row are active, passive and invisible.
			Assert.Equal(new[] { GameColors.starActive, GameColors.starPassive, GameColors.starInvisible }, new[] { 1, 4, 5 }.Select(i => Find<Image>(coupe + "Stars/Star" + i).color));
			Assert.NotNull(Find<RawImage>(coupe + "Car").texture);

			// Clicking the row selects the coupe: speed 180, fuel 5 of 12, and it becomes the
			// current car.
			Assert.Equal("Coupe|255|180|5/12|coupe", play.Lines("click " + coupe.TrimEnd('/'), "wait 0.1", "text " + G + "CarName/value", "text " + G + "CarPR/value",
				"text " + G + "CarProperties/speed", "text " + G + "CarProperties/fuel", "show AllCarsController.currentCarId"));
			// Only the selected model stays loaded, with colour 4, the decal shader for decal 2
			// and one child under each wheel.
			Assert.Null(GameObject.Find("GarageRoom/cars/hatch(Clone)"));
			Assert.Equal(Paint(4), Body("coupe").color);
			Assert.Equal("CarDecal", Body("coupe").shader.name);
			Assert.Equal(1, GameObject.Find("GarageRoom/cars/coupe(Clone)/wheel_fl").transform.childCount);
		}
	}

	[Fact]
	public void TheCarAreaOpensAnOrbitViewAndBackReturnsToTheGarage()
	{
		using (var play = Garage())
		{
			// The orbit view hides the top menu and enables the view camera.
			Assert.Equal("VIEW|True|inactive", play.Lines("click " + G + "CarArea", "show MenuController.menuState", "show ViewCamera.enabled", "active " + Top.TrimEnd('/')));
			var view = Object.FindObjectOfType<ViewCamera>();
			// A sideways cursor velocity of 60 turns the camera to a yaw between 5 and 30 degrees
			// in 0.5 s while it keeps 5 to 5.5 units from its target.
			view.cursorVelocity = new Vector3(60, 0, 0);
			play.Run("wait 0.5");
			Assert.InRange(view.transform.eulerAngles.y, 5, 30);
			Assert.InRange(Vector3.Distance(view.transform.position, view.viewTarget.position), 5, 5.5f);
			Assert.Equal("GARAGE|False|active|1", play.Lines("click " + G + "view/back", "show MenuController.menuState", "show ViewCamera.enabled", "active " + Top.TrimEnd('/'), "show GarageCameraController.transform.position.x"));
		}
	}

	[Fact]
	public void UsingAnUpgradeCardTakesTheCardAndCoinsAndRaisesTheCarOrIsRefused()
	{
		// The hatch starts with 2 engine cards and 1,200 coins.
		using (var play = Garage("tap PlayerPrefs.SetInt cards_ENGINE_A_1 2", "tap PlayerPrefs.SetInt coins 1200"))
		{
			// The badge shows the 2 cards, and the fourth engine slot is hidden.
			Assert.Equal("2|UPGRADE|2|inactive", play.Lines("text " + G + "UpgradeButton/notification/value", "click " + G + "UpgradeButton", "show MenuController.menuState",
				"text " + U + "tabs/ENGINE/notification/value", "active " + U + "tabs/ENGINE/slots/Slot4"));
			// An engine upgrade costs 1,100 coins; the hatch starts at PR 210 with none of 3 slots
			// done.
			Assert.Equal("Engine|1100|2|0/3 Completed|210", play.Lines("click " + U + "tabs/ENGINE", "text " + U + "title", "text " + U + "price", "text " + U + "cards", "text " + U + "completed", "text " + U + "pr"));
			// One use takes a card and 1,100 coins, leaving 1 card and 100 coins, fills slot 1 of
			// 3 and raises PR from 210 to 216 and speed to 156.66667.
			Assert.Equal("1|1/3 Completed|216|156.66667|100|1|1", play.Lines("click " + U + "use", "text " + U + "cards", "text " + U + "completed", "text " + U + "pr", "text " + U + "speed",
				"pref coins", "pref engineCards_hatch", "pref cards_ENGINE_A_1"));
			Assert.Equal(GameColors.upgradeCardActiveColor, Find<Image>(U + "tabs/ENGINE/slots/Slot1").color);

			// With 100 coins left the next use is refused and the card count stays at 1.
			Assert.Equal("You don't have enough coins for this item.|1|100", play.Lines("click " + U + "use", "wait 0.1", "text Canvas/Popup/container/message", "text " + U + "cards", "pref coins"));
			// The ECU tab has no cards, so it offers find instead of use.
			Assert.Equal("inactive|active", play.Lines("click " + U + "tabs/ECU", "active " + U + "use", "active " + U + "find"));
		}
	}

	[Fact]
	public void TheShopCartPreviewsEachPickBuysTheLookKeptAfterARestartAndCancelRestoresIt()
	{
		string prefs;
		using (var play = Garage("tap PlayerPrefs.SetInt coins 5000"))
		{
			prefs = play.prefs;
			// The cart starts empty; the metallic paint list is opened through the select button
			// and its tab.
			Assert.Equal("CUSTOMIZE|Empty|Metallic", play.Lines("click " + G + "CustomizeButton", "show MenuController.menuState", "text " + Cart + "Title/label",
				"click " + C + "tabs/PAINT", "click " + C + "types/paint/select", "click " + C + "types/paint/tabs/Metallic", "wait 0.1", "text " + C + "types/paint/type"));
			// The first metallic paint previews colour 3 on the body before anything is bought.
			play.Run("click " + C + "types/paint/container/BodyColorItem(Clone)");
			Assert.Equal(Paint(3), Body("hatch").color);
			play.Run("click " + Top + "back", "click " + C + "tabs/DECAL", "click " + C + "types/decal/select", "click " + C + "types/decal/tabs/Sticker", "wait 0.1",
				"click " + C + "types/decal/container/DecalItem(Clone)");
			Assert.Equal("CarDecal", Body("hatch").shader.name);
			// The decal adds 1,200 to the cart, and clearing it puts that row back to 0.
			Assert.Equal(1200.ToString("N0") + "|0", play.Lines("text " + Cart + "decal/price", "click " + C + "types/decal/clear", "text " + Cart + "decal/price"));
			play.Run("click " + Top + "back", "click " + C + "tabs/TIRE", "click " + C + "types/tire/container/TireItem(Clone)",
				"click " + Top + "back", "click " + C + "tabs/NEON", "click " + C + "types/color/container/ColorItem(Clone)");
			// Paint 600, tire 500 and neon 300 make the total of 1,400 shown on the buy button.
			Assert.Equal("600|500|300|4 Products|" + 1400.ToString("N0"), play.Lines("text " + Cart + "paint/price", "text " + Cart + "tire/price", "text " + Cart + "neon/price", "text " + Cart + "Title/label", "text " + Cart + "buy/TotalCost"));
			// Buying with 5,000 coins leaves 3,600, saves paint 3 and empties the cart.
			Assert.Equal("3600|3|0|0|0|Empty", play.Lines("click " + Cart + "buy", "pref coins", "pref carCurrentBodyColor_hatch", "pref carCurrentBodyDecal_hatch",
				"pref carCurrentTires_hatch", "pref carCurrentNeonColor_hatch", "text " + Cart + "Title/label"));
		}
		using (var play = Play.Menu(prefs))
		{
			// A new session started from the prefs read before the purchase, to check what the
			// saved look is after a restart.
			play.Run("tap MenuController.DisplayScreen GARAGE true Cases", "click " + G + "CustomizeButton", "click " + C + "tabs/PAINT", "wait 0.1");
			Assert.Equal(Paint(3), Body("hatch").color);
			play.Run("click " + C + "types/paint/container/BodyColorItem(Clone)");
			// Picking a different paint previews it, and cancel must put back the saved colour 3
			// and leave the pref at 3.
			Assert.Equal(Paint(0), Body("hatch").color);
			Assert.Equal("Empty|3", play.Lines("click " + Cart + "cancel", "text " + Cart + "Title/label", "pref carCurrentBodyColor_hatch"));
			Assert.Equal(Paint(3), Body("hatch").color);
		}
	}

	[Fact]
	public void RefuellingFillsTheTankForCoinsAndRefreshesTheGarage()
	{
		using (var play = Garage("tap PlayerPrefs.SetInt coins 1000", "tap PlayerPrefs.SetInt fuel_hatch 4"))
		{
			// The fuel panel opens on the hatch's 4 of 10, and filling the missing 6 costs 600.
			Assert.Equal("4/10|4/10|600", play.Lines("text " + G + "CarProperties/fuel", "click " + G + "CarProperties/FuelButton", "text Canvas/Fuel/container/current", "text Canvas/Fuel/container/fill/price"));
			// 1,000 coins less 600 leave 400; the tank is full, the panel closes and the fuel
			// button hides.
			Assert.Equal("400|10|inactive|10/10|inactive", play.Lines("click Canvas/Fuel/container/fill", "pref coins", "pref fuel_hatch", "active Canvas/Fuel/container",
				"text " + G + "CarProperties/fuel", "active " + G + "CarProperties/FuelButton"));
		}
	}

	[Fact]
	public void TheMenuSwitchesScreensKeepsAHistoryForBackAndShowsTheGarageBadge()
	{
		using (var play = Play.Menu())
		{
			// The menu opens on HOME with the top menu shown but no back button, no garage and no
			// garage badge.
			Assert.Equal("HOME|active|active|inactive|inactive|inactive", play.Lines("show MenuController.menuState", "active Canvas/screens/HOME", "active " + Top.TrimEnd('/'),
				"active " + Top + "back", "active Canvas/Garage", "active Canvas/screens/HOME/garage/notification"));
			// Garage then upgrade is kept as history: back returns to GARAGE, a second back to
			// HOME, which hides the garage.
			Assert.Equal("UPGRADE|inactive|active|GARAGE|HOME|inactive", play.Lines("tap MenuController.DisplayScreen GARAGE true Cases", "click " + G + "UpgradeButton",
				"show MenuController.menuState", "active Canvas/screens/HOME", "active " + Top + "home", "click " + Top + "back", "show MenuController.menuState",
				"click " + Top + "back", "show MenuController.menuState", "active Canvas/Garage"));
			// The home button jumps straight to HOME from a deeper screen and then hides itself.
			Assert.Equal("HOME|inactive", play.Lines("tap MenuController.DisplayScreen UPGRADE true Cases", "click " + Top + "home", "show MenuController.menuState", "active " + Top + "home"));
			// A new nitro card shows the home screen's garage badge once notifications are
			// checked; Hide hides the top menu.
			Assert.Equal("active|inactive", play.Lines("tap PlayerPrefs.SetInt cards_NITRO_A_1 1", "tap MenuController.CheckNotifications", "active Canvas/screens/HOME/garage/notification",
				"tap TopMenuController.Hide", "active " + Top.TrimEnd('/')));
			// ShowLoading shows the plain loader without the racing one; ShowRaceLoading shows the
			// racing one.
			Assert.Equal("active|inactive|active", play.Lines("tap MenuController.ShowLoading", "active Canvas/Loading/loading", "active Canvas/Loading/racing",
				"tap MenuController.ShowRaceLoading", "active Canvas/Loading/racing"));
		}
	}

	[Fact]
	public void TheCartKeepsOneProductPerTypeAndItsRemoveButtonRestoresTheSavedLook()
	{
		using (var play = Garage())
		{
			// Two paints are picked in turn, first from the default list and then from Metallic.
			play.Run("click " + G + "CustomizeButton", "click " + C + "tabs/PAINT", "wait 0.1", "click " + C + "types/paint/container/BodyColorItem(Clone)",
				"click " + C + "types/paint/select", "click " + C + "types/paint/tabs/Metallic", "wait 0.1", "click " + C + "types/paint/container/BodyColorItem(Clone)");
			// The second paint replaces the first, so the cart holds one product at the metallic
			// price of 600.
			Assert.Equal("1 Products|600|600", play.Lines("text " + Cart + "Title/label", "text " + Cart + "paint/price", "text " + Cart + "buy/TotalCost"));
			Assert.Equal(Paint(3), Body("hatch").color);
			// Removing the paint empties the cart, hides its paint row and buy button and puts
			// back colour 0.
			Assert.Equal("Empty|inactive|inactive", play.Lines("click " + Cart + "paint/removeButton", "text " + Cart + "Title/label", "active " + Cart + "paint", "active " + Cart + "buy"));
			Assert.Equal(Paint(0), Body("hatch").color);
			// The same colour for the windows and then the neon: two products, one of each.
			Assert.Equal("2 Products|active|active", play.Lines("click " + Top + "back", "click " + C + "tabs/WINDOW", "click " + C + "types/color/container/ColorItem(Clone)",
				"click " + Top + "back", "click " + C + "tabs/NEON", "click " + C + "types/color/container/ColorItem(Clone)", "text " + Cart + "Title/label", "active " + Cart + "window", "active " + Cart + "neon"));
		}
	}

	[Fact]
	public void TooFewCoinsRefuseTheCartAndTheRefillWithAPopup()
	{
		using (var play = Garage("tap PlayerPrefs.SetInt coins 500", "tap PlayerPrefs.SetInt fuel_hatch 4"))
		{
			const string refused = "You don't have enough coins for this item.";
			// With 500 coins the 600 paint is refused: coins stay at 500, no paint pref is written
			// and the product stays in the cart.
			Assert.Equal(refused + "|500|(none)|1 Products", play.Lines("click " + G + "CustomizeButton", "click " + C + "tabs/PAINT", "click " + C + "types/paint/select",
				"click " + C + "types/paint/tabs/Metallic", "wait 0.1", "click " + C + "types/paint/container/BodyColorItem(Clone)", "click " + Cart + "buy", "wait 0.1",
				"text Canvas/Popup/container/message", "pref coins", "pref carCurrentBodyColor_hatch", "text " + Cart + "Title/label"));
			// The popup is closed and the garage reopened; the 600 refill is refused the same way,
			// leaving fuel at 4 and the panel open.
			Assert.Equal(refused + "|500|4|active", play.Lines("click Canvas/Popup/container/close", "tap MenuController.DisplayScreen GARAGE true Cases", "click " + G + "CarProperties/FuelButton",
				"click Canvas/Fuel/container/fill", "wait 0.1", "text Canvas/Popup/container/message", "pref coins", "pref fuel_hatch", "active Canvas/Fuel/container"));
		}
	}
}
