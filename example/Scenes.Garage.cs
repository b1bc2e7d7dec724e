// The garage's part of the menu scene: the garage room with its camera, the garage page (car list, stats, upgrade
// and customize pages with the shop cart), the fuel popup, the top bar and, last, MenuController.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds in dependency order: the room and camera, then fuel, then the garage that refers to
	/// them, and last the top bar and MenuController, which needs the garage.
	/// </summary>
	static partial void Garage(Transform canvas, Transform screens)
	{
		Object("CarRenderController").AddComponent<CarRenderController>();
		// The room: the car's place and one camera position per camera type.
		Transform room = Object("GarageRoom").transform;
		Transform carContainer = Object("cars", room).transform;
		Transform positions = Object("positions", room).transform;
		// Each camera type gets a child named after it, placed at x equal to the enum's integer
		// value; a type whose value is 2 sits at (2, 1.5, -6).
		foreach (var type in new[] { CameraType.HOME, CameraType.CARS, CameraType.VIEW, CameraType.TOOLS, CameraType.TIRES, CameraType.WINDOW })
			Object(type.ToString(), positions).transform.localPosition = new Vector3((int)type, 1.5f, -6);
		// Built before the garage so that it can be handed to g.cameraController.
		GarageCameraController camera = Add<GarageCameraController>("GarageCamera", null, c =>
		{
			c.gameObject.AddComponent<Camera>();
			c.positions = positions;
			c.viewCamera = c.gameObject.AddComponent<ViewCamera>();
			c.viewCamera.viewTarget = carContainer;
			c.viewCamera.cursorSpeed = Vector3.one;
			c.viewCamera.dampening = new Vector2(2, 2);
			c.viewCamera.minDistance = 3;
			c.viewCamera.maxDistance = 8;
			// Distance and target distance both start at 5, inside the 3 to 8 range set above.
			c.viewCamera.distance = c.viewCamera.targetDistance = 5;
		});

		FuelManager fuel = Add<FuelManager>("Fuel", canvas, f =>
		{
			Transform c = (f.container = Object("container", f.transform, true, false)).transform;
			f.fullWithCoinButton = Button("fill", c, f.FullWithCoin);
			f.priceLabel = UI<Text>("price", f.fullWithCoinButton.transform);
			Button("close", c, f.CloseButtonClicked);
			f.currentFuel = UI<Text>("current", c);
			f.fuelFull = UI<Text>("full", c);
			f.fuelBarFg = UI<Image>("bar", c);
		});

		GarageController garage = Add<GarageController>("Garage", canvas, g =>
		{
			Transform t = g.transform;
			g.cameraController = camera;
			g.fuelManager = fuel;
			g.GarageGO = room;
			g.CarContainer = carContainer;
			g.GarageContainer = Object("view", t, true).transform;
			// MenuController.instance is read inside the lambda at click time, after Menu has been
			// built at the end of this method.
			g.BackButton = Button("back", g.GarageContainer, () => MenuController.instance.Back()).gameObject;
			g.CarList = Object("CarList", t, true);
			g.CarListContainer = Object("container", g.CarList.transform, true);
			// A placeholder item under the list container; it is not stored on the controller.
			Object("new_car_item", g.CarListContainer.transform, true);
			g.CarPrefab = Resources.Load<GameObject>("Views/CarItem");
			g.CarArea = Button("CarArea", t, g.CarAreaClicked).gameObject;
			// Each of these lines creates the holder object, stores it on the controller, and then
			// stores the Text or Image inside it in a second field.
			g.Name = UI<Text>("value", (g.CarName = Object("CarName", t, true)).transform);
			g.PR = UI<Text>("value", (g.CarPR = Object("CarPR", t, true)).transform);
			g.Class = UI<Image>("value", (g.CarClass = Object("CarClass", t, true)).transform);
			Transform p = (g.CarProperties = Object("CarProperties", t, true)).transform;
			g.MaxSpeed = UI<Text>("speed", p);
			g.Acceleration = UI<Text>("acceleration", p);
			g.Nitro = UI<Text>("nitro", p);
			g.Fuel = UI<Text>("fuel", p);
			g.Stars = Stars(p);
			g.FuelButton = Button("FuelButton", p, g.FullFuel).gameObject;
			g.FuelContainer = Object("FuelContainer", t, true);
			g.UpgradeButton = Button("UpgradeButton", t, g.UpgradeButtonClicked).gameObject;
			// The badge on the upgrade button has a Text value but is not stored.
			UI<Text>("value", Object("notification", g.UpgradeButton.transform, true).transform);
			g.CustomizeButton = Button("CustomizeButton", t, g.CustomizeButtonClicked).gameObject;

			// Upgrade: one tab per upgrade type with its slots and badge, the selected type's slots and the card buttons.
			Transform u = (g.Upgrade = Object("Upgrade", t, true)).transform;
			Transform tabs = Object("tabs", u, true).transform;
			// One upgrade tab is a button with a Toggle added to it; a click passes that toggle to
			// UpgradeTabSelected, and the compact slots and the badge come back through out
			// parameters.
			Button Tab(UpgradeTypes type, out GameObject slots, out GameObject badge)
			{
				Button tab = Button(type.ToString(), tabs);
				Toggle toggle = tab.gameObject.AddComponent<Toggle>();
				tab.onClick.AddListener(() => g.UpgradeTabSelected(toggle));
				slots = Slots(tab.transform, false);
				UI<Text>("value", (badge = Object("notification", tab.transform, true)).transform);
				return tab;
			}
			// The out arguments write straight into the controller's slot and badge fields.
			g.EngineTab = Tab(UpgradeTypes.ENGINE, out g.EngineUpgradeSlots, out g.EngineNotification);
			g.ECUTab = Tab(UpgradeTypes.ECU, out g.ECUUpgradeSlots, out g.ECUNotification);
			g.GearboxTab = Tab(UpgradeTypes.GEARBOX, out g.GearBoxUpgradeSlots, out g.GearboxNotification);
			g.TireTab = Tab(UpgradeTypes.TIRE, out g.TireUpgradeSlots, out g.TireNotification);
			g.TurboTab = Tab(UpgradeTypes.TURBO, out g.TurboUpgradeSlots, out g.TurboNotification);
			g.NitroTab = Tab(UpgradeTypes.NITRO, out g.NitroUpgradeSlots, out g.NitroNotification);
			g.UStars = Stars(u);
			g.UName = UI<Text>("name", u);
			g.UPR = UI<Text>("pr", u);
			g.UMaxSpeed = UI<Text>("speed", u);
			g.UAcceleration = UI<Text>("acceleration", u);
			g.UNitro = UI<Text>("nitro", u);
			g.UClass = UI<Image>("class", u);
			g.UpgradeTitle = UI<Text>("title", u);
			g.UpgradePrice = UI<Text>("price", u);
			g.UpgradeCardCount = UI<Text>("cards", u);
			g.UpgradeSlotCount = UI<Text>("completed", u);
			g.UpgradeSlots = Slots(u, true);
			// One sprite per upgrade type name under Cards/, in the order Enum.GetNames gives,
			// which follows the values.
			g.UpgradeTypeImages = Enum.GetNames(typeof(UpgradeTypes)).Select(n => Resources.Load<Sprite>("Cards/" + n)).ToArray();
			g.UseCardButton = Button("use", u, g.UseCardClicked).gameObject;
			g.FindCardButton = Button("find", u).gameObject;
			g.StageUpButton = Button("stageUp", u, g.StageUpClicked).gameObject;

			// Customize: the tabs per customize type, their lists, and the shop cart.
			Transform cz = (g.Customization = Object("Customization", t, true)).transform;
			g.CustomizationTabs = Object("tabs", cz, true);
			foreach (var type in new[] { CustomizeType.PAINT, CustomizeType.DECAL, CustomizeType.TIRE, CustomizeType.WINDOW, CustomizeType.CALIPER, CustomizeType.NEON })
				Button(type.ToString(), g.CustomizationTabs.transform, () => g.CustomizationTabClicked((int)type));
			Transform types = (g.CustomizationTypes = Object("types", cz, true)).transform;
			Transform paint = (g.PaintList = Object("paint", types, true)).transform;
			g.PaintTypeLabel = UI<Text>("type", paint);
			Button("select", paint, g.PaintTabSelectClicked);
			g.PaintTabs = Object("tabs", paint, true, false).transform;
			// Paint and decal tabs follow the same pattern for every value of their enums.
			foreach (ColorType type in Enum.GetValues(typeof(ColorType))) Button(type.ToString(), g.PaintTabs, () => g.PaintTabClicked((int)type));
			g.PaintContainer = Object("container", paint, true).transform;
			Transform decal = (g.DecalList = Object("decal", types, true)).transform;
			g.DecalTypeLabel = UI<Text>("type", decal);
			Button("select", decal, g.DecalTabSelectClicked);
			Button("clear", decal, g.DecalClearClicked);
			g.DecalTabs = Object("tabs", decal, true, false).transform;
			foreach (DecalType type in Enum.GetValues(typeof(DecalType))) Button(type.ToString(), g.DecalTabs, () => g.DecalTabClicked((int)type));
			g.DecalContainer = Object("container", decal, true).transform;
			g.TireContainer = Object("container", (g.TireList = Object("tire", types, true)).transform, true).transform;
			g.ColorContainer = Object("container", (g.ColorList = Object("color", types, true)).transform, true).transform;
			g.PackageList = Object("package", types, true);
			g.BodyColorPrefab = Resources.Load<GameObject>("Views/BodyColorItem");
			g.DecalPrefab = Resources.Load<GameObject>("Views/DecalItem");
			g.TirePrefab = Resources.Load<GameObject>("Views/TireItem");
			g.ColorPrefab = Resources.Load<GameObject>("Views/ColorItem");
			Transform cart = (g.ShopCart = Object("ShopCart", cz, true)).transform;
			UI<Text>("label", Object("Title", cart, true).transform);
			// A cart line is an object with a price label and a remove button, built directly
			// under the cart.
			GameObject Product(string name)
			{
				GameObject product = Object(name, cart, true);
				UI<Text>("price", product.transform);
				Button("removeButton", product.transform);
				return product;
			}
			g.ProductPaint = Product("paint");
			g.ProductDecal = Product("decal");
			g.ProductTire = Product("tire");
			g.ProductWindowColor = Product("window");
			g.ProductNeonColor = Product("neon");
			g.ProductCaliperColor = Product("caliper");
			g.ShopBuyButton = Button("buy", cart, g.ShopBuyButtonClicked).gameObject;
			UI<Text>("TotalCost", g.ShopBuyButton.transform);
			// Cancel calls CancelShopping with true.
			Button("cancel", cart, () => g.CancelShopping(true));
		});

		// The search includes inactive children, so the race menu is found even if hidden; it must
		// already be under the canvas to get the fuel manager, and otherwise the menu's raceMenu
		// stays null.
		RaceMenuManager raceMenu = canvas.GetComponentInChildren<RaceMenuManager>(true);
		if (raceMenu != null) raceMenu.fuelManager = fuel;
		Add<TopMenuController>("TopMenu", canvas, top =>
		{
			top.container = Object("container", top.transform, true);
			top.backButtonGO = Button("back", top.container.transform, top.BackButtonClicked).gameObject;
			top.homeButtonGO = Button("home", top.container.transform, top.HomeButtonClicked).gameObject;
		});
		Add<MenuController>("Menu", canvas, menu =>
		{
			menu.screens = screens;
			menu.garage = garage;
			menu.raceMenu = raceMenu;
			// The garage badge is placed under the HOME/garage path inside screens.
			menu.garageNotification = Object("notification", screens.Find("HOME/garage"), true, false);
		});
	}

	// Star1..Star6 images, as the stage stars of a car.
	static GameObject Stars(Transform parent)
	{
		// Six images named Star1 to Star6 under one Stars object.
		GameObject stars = Object("Stars", parent, true);
		for (int i = 1; i <= 6; i++) UI<Image>("Star" + i, stars.transform);
		return stars;
	}

	// Slot1..Slot5 images, each with an icon and a badge for the selected type's slots.
	static GameObject Slots(Transform parent, bool detailed)
	{
		// Five slot images; the detailed form also gives each slot an icon and a badge, while tabs
		// use the compact form.
		GameObject slots = Object("slots", parent, true);
		for (int i = 1; i <= 5; i++)
		{
			Image slot = UI<Image>("Slot" + i, slots.transform);
			if (!detailed) continue;
			UI<Image>("icon", slot.transform);
			Object("notification", slot.transform, true);
		}
		return slots;
	}
}
