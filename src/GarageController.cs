/*
 * Runs the garage menu: it lists the player's cars, shows the selected car as a live 3D model,
 * lets the player spend upgrade cards on it and lets them preview and buy paint, decals, tires and
 * window, neon and caliper colors. Display switches between the garage, view, upgrade and
 * customize pages by hiding every page and then enabling the ones for the requested MenuState.
 * Selecting a car sets the shared fields currentCarId, currentCarData and currentCar, and every
 * upgrade and customization method reads them. Customization clicks do not change the car's saved
 * data; they price the item, put it in a one-per-type shop cart and repaint the preview model.
 * Only ShopBuyButtonClicked writes cart items into the car's data, after taking the total cost in
 * coins.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GarageController : MonoBehaviour
{
    public GarageCameraController cameraController;
    public FuelManager fuelManager;

    /// <summary>
    /// Root of the garage scene objects; Display turns it on and Hide turns it off together with
    /// this component's own GameObject.
    /// </summary>
    public Transform GarageGO;
    public Transform GarageContainer;
    /// <summary>
    /// Parent for the instantiated car model; LoadSelectedCar places the model at its local origin
    /// with zero rotation.
    /// </summary>
    public Transform CarContainer;
    /// <summary>
    /// Dropdown of paint finish tabs; each child is named after a ColorType member so
    /// UpdateCarColors can highlight the active one by name.
    /// </summary>
    public Transform PaintTabs;
    /// <summary>
    /// Dropdown of decal category tabs; each child is named after a DecalType member, matched by
    /// name in UpdateCarDecals.
    /// </summary>
    public Transform DecalTabs;

    public GameObject CarList;
    public GameObject CarArea;
    public GameObject CarProperties;
    public GameObject CarClass;
    public GameObject CarName;
    public GameObject CarPR;
    public GameObject UpgradeButton;
    public GameObject CustomizeButton;
    public GameObject BackButton;

    public GameObject Upgrade;

    public GameObject Customization;
    public GameObject CustomizationTabs;
    public GameObject CustomizationTypes;

    public GameObject PaintList;
    public GameObject DecalList;
    public GameObject TireList;
    public GameObject ColorList;
    public GameObject PackageList;


    //Buy part
    public GameObject ProductPaint;
    public GameObject ProductDecal;
    public GameObject ProductTire;
    public GameObject ProductWindowColor;
    public GameObject ProductNeonColor;
    public GameObject ProductCaliperColor;
    public GameObject ShopCart;
    public GameObject ShopBuyButton;


    /// <summary>
    /// Slot containers on the upgrade tabs; SetUpgradeTabSlots colors or hides their "SlotN"
    /// children by the car's used and total slot counts.
    /// </summary>
    public GameObject EngineUpgradeSlots = null;
    public GameObject ECUUpgradeSlots = null;
    public GameObject GearBoxUpgradeSlots = null;
    public GameObject TireUpgradeSlots = null;
    public GameObject TurboUpgradeSlots = null;
    public GameObject NitroUpgradeSlots = null;

    /// <summary>
    /// Badges on the upgrade tabs, shown with a card count by UpdateUpgradeTabNotifications when
    /// cards are held and a slot is still free.
    /// </summary>
    public GameObject EngineNotification;
    public GameObject ECUNotification;
    public GameObject GearboxNotification;
    public GameObject TireNotification;
    public GameObject TurboNotification;
    public GameObject NitroNotification;

    public GameObject PaintNotification;
    public GameObject DecalNotification;
    public GameObject RimNotification;
    public GameObject WindowNotification;
    public GameObject CaliperNotification;
    public GameObject NeonNotification;

    //Tabs
    public Button EngineTab;
    public Button ECUTab;
    public Button GearboxTab;
    public Button TireTab;
    public Button TurboTab;
    public Button NitroTab;

    //Properties
    public GameObject CarPrefab;
    public GameObject CarListContainer;
    /// <summary>
    /// Star row for the property panel; its children must be named "Star1", "Star2" and so on for
    /// SetCarStageStars.
    /// </summary>
    public GameObject Stars;
    public GameObject FuelButton;
    public GameObject FuelContainer;
    public Text Name;
    public Text PR;
    public Text MaxSpeed;
    public Text Acceleration;
    public Text Nitro;
    public Text Fuel;
    public Image Class;

    //Upgrades
    public GameObject UStars;
    public Text UName;
    public Text UPR;
    public Text UMaxSpeed;
    public Text UAcceleration;
    public Text UNitro;
    public Image UClass;

    public Text UpgradeTitle;
    public Text UpgradePrice;
    public Text UpgradeCardCount;
    public Text UpgradeSlotCount;
    /// <summary>
    /// Large slot row of the selected upgrade type; each "SlotN" child needs an "icon" image and a
    /// "notification" object for UpdateCardSlots.
    /// </summary>
    public GameObject UpgradeSlots;

    public GameObject UseCardButton;
    public GameObject FindCardButton;

    /// <summary>
    /// Stage-up action; UpdateSelectedCarInfo sets its visibility from canStageUp.
    /// </summary>
    public GameObject StageUpButton;

    //Customizations
    public GameObject BodyColorPrefab;
    public GameObject DecalPrefab;
    public GameObject TirePrefab;
    public GameObject ColorPrefab;

    //Paint
    public Text PaintTypeLabel;
    public Text DecalTypeLabel;
    public Transform PaintContainer;
    public Transform DecalContainer;
    public Transform TireContainer;
    public Transform ColorContainer;
    public Transform PackageContainer;

    //Material
    public Material DesaturatedMaterial;

    /// <summary>
    /// Indexed by the integer value of UpgradeTypes, so its order must follow the enum's
    /// declaration order.
    /// </summary>
    public Sprite[] UpgradeTypeImages;

    /// <summary>
    /// The live model of the selected car; LoadSelectedCar destroys the old one before creating the
    /// next.
    /// </summary>
    private GameObject currentCarGO;
    private CarController currentCar;
    /// <summary>
    /// Data of the selected car, either an owned car or, when no owned car matches the id, a
    /// catalog car looked up by model.
    /// </summary>
    private CarData currentCarData;

    private string currentCarId;
    /// <summary>
    /// Upgrade type whose slots are on screen; UseCardClicked spends a card of this type.
    /// </summary>
    private UpgradeTypes currentUpgradeType;
    /// <summary>
    /// Customization page that is open; ColorClicked stamps it onto color items because one color
    /// list serves the window, neon and caliper pages.
    /// </summary>
    private CustomizeType currentCustomizeType;

    //ShopCart
    List<GarageItem> shopCartItems;

    /// <summary>
    /// List entry that currently shows its "Selection" marker, so the next selection can turn it
    /// off.
    /// </summary>
    private GameObject selectedCarItem;
    /// <summary>
    /// Sum of cart item prices, recomputed by each UpdateShopCart and checked against the player's
    /// coins when buying.
    /// </summary>
    private int shopCartTotalPrice;

    /// <summary>
    /// Base prices, scaled in AddToShopCart by the car's group and, for paint and decals, by their
    /// sub-type.
    /// </summary>
    private const int paintPrice = 300;
    private const int tirePrice = 500;
    private const int decalPrice = 600;

    /// <summary>
    /// Backing field for the singleton; Awake sets it, and the getter falls back to a scene search
    /// when it is read before Awake has run.
    /// </summary>
    private static GarageController _instance;

    public static GarageController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GarageController>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Restores the car last selected anywhere in the menus, then builds the list of owned cars.
    /// </summary>
    void Start()
    {
        currentCarId = AllCarsController.currentCarId;
        ListMyCars();
    }

    /// <summary>
    /// Every page is hidden first, so each case only has to switch on what its page needs;
    /// GarageContainer is also turned off and only VIEW turns it back on.
    /// </summary>
    public void Display(MenuState state)
    {
        gameObject.SetActive(true);
        GarageGO.gameObject.SetActive(true);

        GarageContainer.gameObject.SetActive(false);

        HideAllPages();

        switch (state)
        {
            case MenuState.GARAGE:
                CarList.SetActive(true);
                CarProperties.SetActive(true);
                UpgradeButton.SetActive(true);
                CustomizeButton.SetActive(true);
                CarName.SetActive(true);
                CarPR.SetActive(true);
                CarClass.SetActive(true);

                cameraController.SetCameraType(CameraType.CARS);

                // Reloads the selected car and refreshes list values, because fuel, upgrades or
                // purchases may have changed while another page was shown.
                SetSelectedCarInfo(currentCarId);
                UpdateCarListValues();

                // The upgrade tutorial points at the upgrade button; only when it is done does the
                // follow-up tutorial point at the top menu's back button.
                if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
                {
                    TutorialController.display(TutorialTypes.UPGRADE, GetChild.Button(UpgradeButton), 60);
                }
                else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE))
                {
                    TutorialController.display(TutorialTypes.BACK, GetChild.Button(TopMenuController.instance.backButtonGO), 60);
                }
                break;

            case MenuState.VIEW:
                GarageContainer.gameObject.SetActive(true);
                cameraController.SetCameraType(CameraType.VIEW);
                BackButton.SetActive(true);
                // The view page uses the full screen, so the top menu is hidden and this page's
                // own BackButton is shown.
                TopMenuController.instance.Hide();
                break;

            case MenuState.UPGRADE:
                Upgrade.SetActive(true);
                cameraController.SetCameraType(CameraType.TOOLS);
                break;

            case MenuState.CUSTOMIZE:
                Customization.SetActive(true);
                CustomizationTabs.SetActive(true);
                CustomizationTypes.SetActive(false);
                // Creates the cart list on first use and re-applies any cart items to the preview
                // model.
                UpdateShopCart();

                CarArea.SetActive(true);
                cameraController.SetCameraType(CameraType.CARS);
                break;

            // Unlike CUSTOMIZE, this case leaves the camera alone; ShowCustomization picks the
            // camera for the chosen type.
            case MenuState.CUSTOMIZETYPE:
                Customization.SetActive(true);
                CustomizationTabs.SetActive(false);
                CustomizationTypes.SetActive(true);

                CarArea.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Returns the camera to the home view and switches off the garage objects and this component.
    /// </summary>
    public void Hide()
    {
        cameraController.SetCameraType(CameraType.HOME);

        gameObject.SetActive(false);
        GarageContainer.gameObject.SetActive(false);
        GarageGO.gameObject.SetActive(false);
    }

    private void HideAllPages()
    {
        CarList.SetActive(false);
        CarArea.SetActive(false);
        CarProperties.SetActive(false);
        CarName.SetActive(false);
        CarPR.SetActive(false);
        CarClass.SetActive(false);
        
        UpgradeButton.SetActive(false);
        CustomizeButton.SetActive(false);
        Customization.SetActive(false);
        CustomizationTabs.SetActive(false);
        CustomizationTypes.SetActive(false);
        Upgrade.SetActive(false);
        BackButton.SetActive(false);
        FuelContainer.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the car list from AllCarsController's owned cars, walking that list from last to
    /// first. Each entry is named after the car's uniqueId, which SetSelectedCarInfo,
    /// UpdateCarListPhoto and the notification and value refreshes later use to find it.
    /// </summary>
    public void ListMyCars()
    {
        ClearCars();

        for (int a = AllCarsController.instance.myCars.Count - 1; a >= 0; a--)
        {
            var carData = AllCarsController.instance.myCars[a];

            var carItem = Instantiate(CarPrefab);
            carItem.name = carData.uniqueId;
            carItem.transform.SetParent(CarListContainer.transform);
            // Matching the container's scale and zeroing the local z keeps the entry flat and
            // sized within the layout after SetParent.
            carItem.transform.localScale = CarListContainer.transform.localScale;
            carItem.transform.localPosition = new Vector3(carItem.transform.localPosition.x, carItem.transform.localPosition.y, 0);

            GetChild.Text(carItem, "Name").text = carData.name;
            GetChild.Text(carItem, "PRank", "value").text = carData.currentPR.ToString();
            GetChild.Text(carItem, "Fuel", "value").text = carData.currentFuel.ToString();
            // The class icon array is indexed by the integer value of the car's group.
            GetChild.Image(carItem, "Class").sprite = AllCarsController.instance.classIcons[(int)carData.group];
            GetChild.Object(carItem, "Draws").SetActive(false);
            SetCarStageStars(GetChild.Object(carItem, "Stars"), carData.baseStage, carData.maxStage);

            // carData is declared inside the loop, so each button's lambda keeps its own car
            // rather than the last one in the list.
            carItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                SetSelectedCarInfo(carData.uniqueId);
            });

            // The car preview image is rendered asynchronously into the entry's "Car" RawImage.
            CarRenderController.instance.getCarTextureAsync(carData, GetChild.RawImage(carItem, "Car"));

        }

        UpdateCarListNotifications();
    }

    /// <summary>
    /// Re-renders one entry's preview after a purchase changes the car's look; Find by uniqueId
    /// requires the entry to exist.
    /// </summary>
    private void UpdateCarListPhoto(CarData carData)
    {
        var carItem = CarListContainer.transform.Find(carData.uniqueId).gameObject;

        CarRenderController.instance.getCarTextureAsync(carData, GetChild.RawImage(carItem, "Car"));
    }

    /// <summary>
    /// Opens the refuel dialog for the selected car; the result comes back through the fuelChanged
    /// event handled by FuelChanged.
    /// </summary>
    public void FullFuel()
    {
        fuelManager.Display(currentCarData);
    }

    /// <summary>
    /// Reloads the selected car so the fuel text and the fuel button reflect the new amount.
    /// </summary>
    private void FuelChanged()
    {
        SetSelectedCarInfo(currentCarId);
    }

    /// <summary>
    /// Removes every list entry except the one named "new_car_item", which stays in the container.
    /// Destroy takes effect at the end of the frame, so removed entries are still children during
    /// the rest of this frame.
    /// </summary>
    private void ClearCars()
    {
        foreach (Transform item in CarListContainer.transform)
        {
            if (item.name != "new_car_item")
            {
                Destroy(item.gameObject);
            }
        }
    }

    /// <summary>
    /// Looks the id up among owned cars first and then as a catalog model. If both fail, only
    /// currentCarId changes and the shown car stays as it was. The chosen id is written back to
    /// AllCarsController.currentCarId so Start can restore it later.
    /// </summary>
    public void SetSelectedCarInfo(string carId)
    {
        currentCarId = carId;
        currentCarData = AllCarsController.GetMyCarWithId(currentCarId);

        if (currentCarData == null)
        {
            currentCarData = AllCarsController.GetCarWithModel(currentCarId);
        }


        if (currentCarData != null)
        {
            if (selectedCarItem != null)
            {
                GetChild.Object(selectedCarItem, "Selection").SetActive(false);
            }

            // A catalog car has no list entry, so Find can return null and no entry is then
            // highlighted.
            Transform selectedTransform = CarListContainer.transform.Find(carId);

            if (selectedTransform != null)
            {
                selectedCarItem = selectedTransform.gameObject;
                GetChild.Object(selectedCarItem, "Selection").SetActive(true);
            }

            // UpdateSelectedCarInfo and LoadSelectedCar must run after currentCarData is set,
            // since both read it.
            CarArea.SetActive(true);

            UpdateSelectedCarInfo();
            LoadSelectedCar();

            AllCarsController.currentCarId = currentCarId;
        }
    }

    /// <summary>
    /// Builds the display model from the prefab at Resources "Cars/&lt;model&gt;", turns off its
    /// lights and mirrors, and removes its BoxCollider and Rigidbody so the showroom car has no
    /// physics. The car's saved paint, decal and tires are then applied, and showing a car counts
    /// as finishing the car-build tutorial.
    /// </summary>
    private void LoadSelectedCar()
    {
        if (currentCarGO != null)
        {
            Destroy(currentCarGO);
        }

        currentCarGO = Instantiate(Resources.Load("Cars/" + currentCarData.model) as GameObject);
        currentCar = currentCarGO.GetComponent<CarController>();
        currentCar.carData = currentCarData;

        currentCar.SetStopLights(false);
        currentCar.SetLights(false);
        currentCar.SetMirrors(false);

        Destroy(currentCarGO.GetComponent<BoxCollider>());
        Destroy(currentCarGO.GetComponent<Rigidbody>());

        currentCarGO.transform.SetParent(CarContainer);
        currentCarGO.transform.localPosition = Vector3.zero;
        currentCarGO.transform.localEulerAngles = Vector3.zero;

        SetCarDefaultCustomizations();

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CARBUILD))
        {
            TutorialController.CompletedTutorial(TutorialGroup.CARBUILD);
        }
    }

    /// <summary>
    /// Turns each list entry's badge on when its car has upgrade cards it can use. Children are
    /// read from index 1, skipping the first child, and each child's car data is found by the
    /// child's name, so the reverse creation order of ListMyCars does not matter.
    /// </summary>
    private void UpdateCarListNotifications()
    {
        if (CarListContainer.transform.childCount > 1)
        {
            for (int a = 0; a < AllCarsController.instance.myCars.Count; a++)
            {
                var carItem = CarListContainer.transform.GetChild(a + 1).gameObject;

                CarData carData = AllCarsController.GetMyCarWithId(carItem.name);

                int upgradableCardCount = AllCarsController.instance.UpgradableCardCount(carData);

                if (upgradableCardCount > 0)
                {
                    GetChild.Object(carItem, "Notification").SetActive(true);
                }
                else
                {
                    GetChild.Object(carItem, "Notification").SetActive(false);
                }

            }
        }
    }

    /// <summary>
    /// Refreshes rank, fuel and class on existing entries without rebuilding them; it uses the same
    /// index-plus-one walk and name lookup as UpdateCarListNotifications.
    /// </summary>
    private void UpdateCarListValues()
    {
        if (CarListContainer.transform.childCount > 1)
        {
            for (int a = 0; a < AllCarsController.instance.myCars.Count; a++)
            {
                var carItem = CarListContainer.transform.GetChild(a + 1).gameObject;

                CarData carData = AllCarsController.GetMyCarWithId(carItem.name);

                GetChild.Text(carItem, "PRank", "value").text = carData.currentPR.ToString();
                GetChild.Text(carItem, "Fuel", "value").text = carData.currentFuel.ToString();
                GetChild.Image(carItem, "Class").sprite = AllCarsController.instance.classIcons[(int)carData.group];

            }
        }
    }

    /// <summary>
    /// Fills the property panel and the upgrade page header from currentCarData, then sets the
    /// upgrade badge and the fuel button.
    /// </summary>
    private void UpdateSelectedCarInfo()
    {
        Name.text = currentCarData.name;
        Class.sprite = AllCarsController.instance.classBigIcons[(int)currentCarData.group];
        Class.SetNativeSize();

        SetCarStageStars(Stars, currentCarData.baseStage, currentCarData.maxStage);

        UName.text = currentCarData.name;
        UClass.sprite = AllCarsController.instance.classSmallIcons[(int)currentCarData.group];
        SetCarStageStars(UStars, currentCarData.baseStage, currentCarData.maxStage);

        PR.text = currentCarData.currentPR.ToString();
        MaxSpeed.text = currentCarData.topSpeed.ToString();
        Acceleration.text = currentCarData.acceleration.ToString();
        Nitro.text = currentCarData.nitro.ToString();

        UPR.text = currentCarData.currentPR.ToString();
        UMaxSpeed.text = currentCarData.topSpeed.ToString();
        UAcceleration.text = currentCarData.acceleration.ToString();
        UNitro.text = currentCarData.nitro.ToString();

        Fuel.text = currentCarData.currentFuel + "/" + currentCarData.maxFuel;


        int upgradableCardCount = AllCarsController.instance.UpgradableCardCount(currentCarData);
        // With canStageUp false, StageUpButton is hidden in both branches below, and the badge
        // appears only when there are usable cards.
        bool canStageUp = false;

        if (upgradableCardCount > 0 || canStageUp)
        {
            GetChild.Object(UpgradeButton, "notification").SetActive(true);

            // The badge shows the number of usable cards; "!" covers the stage-up case with no
            // cards.
            if (upgradableCardCount > 0)
            {
                GetChild.Text(UpgradeButton, "notification", "value").text = upgradableCardCount.ToString();
            }
            else
            {
                GetChild.Text(UpgradeButton, "notification", "value").text = "!";
            }

            StageUpButton.SetActive(canStageUp);
        }
        else
        {
            GetChild.Object(UpgradeButton, "notification").SetActive(false);
            StageUpButton.SetActive(false);
        }

        // The refuel button is hidden once current fuel reaches or passes the maximum.
        if (currentCarData.currentFuel >= currentCarData.maxFuel)
        {
            FuelButton.SetActive(false);
        }
        else
        {
            FuelButton.SetActive(true);
        }
    }

    /// <summary>
    /// Colors star N by its position: active below currentStage, passive up to maxStage and
    /// invisible past it. Example: currentStage 2, maxStage 4, five stars gives stars 1 and 2
    /// active, 3 and 4 passive and 5 invisible.
    /// </summary>
    private void SetCarStageStars(GameObject stars, int currentStage, int maxStage)
    {
        for (int a = 0; a < stars.transform.childCount; a++)
        {
            if (a < currentStage)
            {
                GetChild.Image(stars, "Star" + (a + 1)).color = GameColors.starActive;
            }
            else if (a < maxStage)
            {
                GetChild.Image(stars, "Star" + (a + 1)).color = GameColors.starPassive;
            }
            else
            {
                GetChild.Image(stars, "Star" + (a + 1)).color = GameColors.starInvisible;
            }
        }
    }

    /// <summary>
    /// Puts the car's saved paint, decal and tires on the preview model, undoing any cart preview;
    /// window, neon and caliper colors are not applied here.
    /// </summary>
    private void SetCarDefaultCustomizations()
    {
        SetCarBodyColor(currentCar, currentCar.carData.currentBodyColor);
        SetCarBodyDecal(currentCar, currentCar.carData.currentBodyDecal);
        SetCarTires(currentCar, currentCar.carData.currentTire);
    }

    /// <summary>
    /// Paints the model and moves the list's "selected" marker to the given color. Markers are null
    /// until UpdateCarColors has built the swatches, so entries without one are skipped.
    /// </summary>
    private void SetCarBodyColor(CarController car, CarBodyColor color)
    {
        car.SetBodyColor(color);

        foreach (var item in AllCarsController.instance.allBodyColors)
        {

            if (item.selected != null)
            {
                item.selected.SetActive(false);
            }
        }

        if (color.selected != null)
        {
            color.selected.SetActive(true);
        }
    }
    /// <summary>
    /// Same pattern as SetCarBodyColor for decals; markers exist only after UpdateCarDecals has
    /// run.
    /// </summary>
    private void SetCarBodyDecal(CarController car, CarDecal decal)
    {
        car.SetBodyDecal(decal);

        foreach (var item in AllCarsController.instance.allBodyDecals)
        {
            if (item.selected != null)
            {
                item.selected.SetActive(false);
            }
        }

        if (decal.selected != null)
        {
            decal.selected.SetActive(true);
        }
    }
    /// <summary>
    /// Same pattern for tires; markers exist only after UpdateCarTires has built the list.
    /// </summary>
    private void SetCarTires(CarController car, CarTire tire)
    {
        car.SetTires(tire);

        foreach (var item in AllCarsController.instance.tires)
        {
            if (item.selected != null)
            {
                item.selected.SetActive(false);
            }
        }

        if (tire.selected != null)
        {
            tire.selected.SetActive(true);
        }
    }

    /// <summary>
    /// Clicking the car model opens the full-screen view page through the menu controller.
    /// </summary>
    public void CarAreaClicked()
    {
        MenuController.instance.DisplayScreen(MenuState.VIEW, true, StoreTypes.Cases);
    }

    /// <summary>
    /// Shows the upgrade page and fills all six tabs. During the upgrade tutorial it points at the
    /// first tab that has a usable card and a free slot. If no tab qualifies, both upgrade tutorial
    /// groups are marked complete, since the next step would need a card.
    /// </summary>
    public void UpgradeButtonClicked()
    {
        MenuController.instance.DisplayScreen(MenuState.UPGRADE, true, StoreTypes.Cases);
        SetUpgradeTabs();

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
        {
            var upgradable = GetFirstAvailableUpgradeTab();

            if (upgradable == UpgradeTypes.ENGINE)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, EngineTab, 100);
            }
            else if (upgradable == UpgradeTypes.ECU)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, ECUTab, 100);
            }
            else if (upgradable == UpgradeTypes.GEARBOX)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, GearboxTab, 100);
            }
            else if (upgradable == UpgradeTypes.TIRE)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, TireTab, 100);
            }
            else if (upgradable == UpgradeTypes.TURBO)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, TurboTab, 100);
            }
            else if (upgradable == UpgradeTypes.NITRO)
            {
                TutorialController.display(TutorialTypes.UPGRADETAB, NitroTab, 100);
            }
            else
            {
                TutorialController.CompletedTutorial(TutorialGroup.UPGRADE);
                TutorialController.CompletedTutorial(TutorialGroup.GORACEUPGRADE);
            }
        }
    }

    /// <summary>
    /// The toggle's name is parsed case-insensitively into UpgradeTypes, so every toggle must be
    /// named after an enum member; Enum.Parse throws otherwise.
    /// </summary>
    public void UpgradeSelected(Toggle toggle)
    {
        currentUpgradeType = (UpgradeTypes)Enum.Parse(typeof(UpgradeTypes), toggle.name, true);
        SetSelectedUpgradeSlots(currentUpgradeType);
    }
    /// <summary>
    /// Same parse as UpgradeSelected, plus the tutorial step. When the use button is visible the
    /// tutorial points at it; when it is not, this tab offers nothing to do and both upgrade
    /// tutorial groups are closed.
    /// </summary>
    public void UpgradeTabSelected(Toggle toggle)
    {
        currentUpgradeType = (UpgradeTypes)Enum.Parse(typeof(UpgradeTypes), toggle.name, true);
        SetSelectedUpgradeSlots(currentUpgradeType);

        if (UseCardButton.activeSelf)
        {
            if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
            {
                TutorialController.display(TutorialTypes.USEBUTTON, GetChild.Button(UseCardButton), 100);
            }
        }
        else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
        {
            TutorialController.CompletedTutorial(TutorialGroup.UPGRADE);
            TutorialController.CompletedTutorial(TutorialGroup.GORACEUPGRADE);
        }
    }

    /// <summary>
    /// Redraws the slot row of all six tabs, then the selected type's large slot view and the tab
    /// badges. Callers use it after any change to cards or stage.
    /// </summary>
    private void SetUpgradeTabs()
    {
        SetUpgradeTabSlots(EngineUpgradeSlots, CardTypes.ENGINE, currentCarData.getCardsForCurrentStage(CardTypes.ENGINE), currentCarData.engineSlotCount);
        SetUpgradeTabSlots(ECUUpgradeSlots, CardTypes.ECU, currentCarData.getCardsForCurrentStage(CardTypes.ECU), currentCarData.ecuSlotCount);
        SetUpgradeTabSlots(GearBoxUpgradeSlots, CardTypes.GEARBOX, currentCarData.getCardsForCurrentStage(CardTypes.GEARBOX), currentCarData.gearboxSlotCount);
        SetUpgradeTabSlots(TireUpgradeSlots, CardTypes.TIRE, currentCarData.getCardsForCurrentStage(CardTypes.TIRE), currentCarData.tireSlotCount);
        SetUpgradeTabSlots(TurboUpgradeSlots, CardTypes.TURBO, currentCarData.getCardsForCurrentStage(CardTypes.TURBO), currentCarData.turboSlotCount);
        SetUpgradeTabSlots(NitroUpgradeSlots, CardTypes.NITRO, currentCarData.getCardsForCurrentStage(CardTypes.NITRO), currentCarData.nitroSlotCount);

        SetSelectedUpgradeSlots(currentUpgradeType);
        UpdateUpgradeTabNotifications();
    }

    /// <summary>
    /// A badge shows the number of held cards for the car's group and current stage, but only while
    /// that type still has a free slot. Example: 3 engine cards with 4 of 4 engine slots used
    /// leaves the badge hidden.
    /// </summary>
    private void UpdateUpgradeTabNotifications()
    {
        var engineCards = InventoryController.GetCards(CardTypes.ENGINE, currentCarData.group, currentCarData.currentStage);
        if (engineCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.ENGINE) < currentCarData.engineSlotCount)
        {
            EngineNotification.SetActive(true);
            GetChild.Text(EngineNotification, "value").text = engineCards.ToString();
        }
        else
        {
            EngineNotification.SetActive(false);
        }

        var ecuCards = InventoryController.GetCards(CardTypes.ECU, currentCarData.group, currentCarData.currentStage);
        if (ecuCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.ECU) < currentCarData.ecuSlotCount)
        {
            ECUNotification.SetActive(true);
            GetChild.Text(ECUNotification, "value").text = ecuCards.ToString();
        }
        else
        {
            ECUNotification.SetActive(false);
        }

        var gearboxCards = InventoryController.GetCards(CardTypes.GEARBOX, currentCarData.group, currentCarData.currentStage);
        if (gearboxCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.GEARBOX) < currentCarData.gearboxSlotCount)
        {
            GearboxNotification.SetActive(true);
            GetChild.Text(GearboxNotification, "value").text = gearboxCards.ToString();
        }
        else
        {
            GearboxNotification.SetActive(false);
        }

        var tireCards = InventoryController.GetCards(CardTypes.TIRE, currentCarData.group, currentCarData.currentStage);
        if (tireCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.TIRE) < currentCarData.tireSlotCount)
        {
            TireNotification.SetActive(true);
            GetChild.Text(TireNotification, "value").text = tireCards.ToString();
        }
        else
        {
            TireNotification.SetActive(false);
        }

        var turboCards = InventoryController.GetCards(CardTypes.TURBO, currentCarData.group, currentCarData.currentStage);
        if (turboCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.TURBO) < currentCarData.turboSlotCount)
        {
            TurboNotification.SetActive(true);
            GetChild.Text(TurboNotification, "value").text = turboCards.ToString();
        }
        else
        {
            TurboNotification.SetActive(false);
        }

        var nitroCards = InventoryController.GetCards(CardTypes.NITRO, currentCarData.group, currentCarData.currentStage);
        if (nitroCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.NITRO) < currentCarData.nitroSlotCount)
        {
            NitroNotification.SetActive(true);
            GetChild.Text(NitroNotification, "value").text = nitroCards.ToString();
        }
        else
        {
            NitroNotification.SetActive(false);
        }
    }

    /// <summary>
    /// Checks the types in the fixed order engine, ECU, gearbox, tire, turbo, nitro with the same
    /// test as the tab badges, and returns the first that passes or NONE.
    /// </summary>
    private UpgradeTypes GetFirstAvailableUpgradeTab()
    {
        var engineCards = InventoryController.GetCards(CardTypes.ENGINE, currentCarData.group, currentCarData.currentStage);
        if (engineCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.ENGINE) < currentCarData.engineSlotCount)
        {
            return UpgradeTypes.ENGINE;
        }

        var ecuCards = InventoryController.GetCards(CardTypes.ECU, currentCarData.group, currentCarData.currentStage);
        if (ecuCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.ECU) < currentCarData.ecuSlotCount)
        {
            return UpgradeTypes.ECU;
        }

        var gearboxCards = InventoryController.GetCards(CardTypes.GEARBOX, currentCarData.group, currentCarData.currentStage);
        if (gearboxCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.GEARBOX) < currentCarData.gearboxSlotCount)
        {
            return UpgradeTypes.GEARBOX;
        }

        var tireCards = InventoryController.GetCards(CardTypes.TIRE, currentCarData.group, currentCarData.currentStage);
        if (tireCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.TIRE) < currentCarData.tireSlotCount)
        {
            return UpgradeTypes.TIRE;
        }

        var turboCards = InventoryController.GetCards(CardTypes.TURBO, currentCarData.group, currentCarData.currentStage);
        if (turboCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.TURBO) < currentCarData.turboSlotCount)
        {
            return UpgradeTypes.TURBO;
        }

        var nitroCards = InventoryController.GetCards(CardTypes.NITRO, currentCarData.group, currentCarData.currentStage);
        if (nitroCards > 0 && currentCarData.getCardsForCurrentStage(CardTypes.NITRO) < currentCarData.nitroSlotCount)
        {
            return UpgradeTypes.NITRO;
        }

        return UpgradeTypes.NONE;
    }

    /// <summary>
    /// Colors one tab's slot row. Used slots are active; free slots get the notice color for as
    /// many held cards as there are, then passive; slots past slotCount are hidden. Example: 1
    /// used, 4 slots, 2 cards, 5 children gives slot 1 active, 2 and 3 notice, 4 passive and 5
    /// hidden.
    /// </summary>
    public void SetUpgradeTabSlots(GameObject slots, CardTypes cardType, int usedSlotCount, int slotCount)
    {
        var cards = InventoryController.GetCards(cardType, currentCarData.group, currentCarData.currentStage);

        for (int a = 0; a < slots.transform.childCount; a++)
        {
            var slot = GetChild.Image(slots, "Slot" + (a + 1));
            slot.gameObject.SetActive(true);

            if (a < usedSlotCount)
            {
                slot.color = GameColors.upgradeCardActiveColor;
            }
            else if (a < slotCount)
            {
                if (cards > 0)
                {
                    slot.color = GameColors.upgradeCardNoticeColor;
                    cards--;
                }
                else
                {
                    slot.color = GameColors.upgradeCardPassiveColor;
                }
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Maps the upgrade type to its card type; NONE or any unmapped value leaves DRAW. The title
    /// comes from the key "upgrade_" plus the lower-cased enum name.
    /// </summary>
    private void SetSelectedUpgradeSlots(UpgradeTypes upgradeType)
    {
        CardTypes selectedCardType = CardTypes.DRAW;

        switch (upgradeType)
        {
            case UpgradeTypes.ENGINE:
                selectedCardType = CardTypes.ENGINE;
                break;
            case UpgradeTypes.ECU:
                selectedCardType = CardTypes.ECU;
                break;
            case UpgradeTypes.GEARBOX:
                selectedCardType = CardTypes.GEARBOX;
                break;
            case UpgradeTypes.TIRE:
                selectedCardType = CardTypes.TIRE;
                break;
            case UpgradeTypes.TURBO:
                selectedCardType = CardTypes.TURBO;
                break;
            case UpgradeTypes.NITRO:
                selectedCardType = CardTypes.NITRO;
                break;
        }

        int cardUsePrice = currentCarData.getCardUsePrice(selectedCardType);
        int cardsForCurrentStage = currentCarData.getCardsForCurrentStage(selectedCardType);
        int maxUpgradeSlot = currentCarData.getSlotCount(upgradeType);

        UpgradeTitle.text = LocalizationManager.GetTranslation("upgrade_" + upgradeType.ToString().ToLower());
        UpgradePrice.text = cardUsePrice.ToString();

        UpdateCardSlots(selectedCardType, upgradeType, cardsForCurrentStage, maxUpgradeSlot);
    }

    /// <summary>
    /// Shows the use button only when a card is held and a slot is free, otherwise the find button.
    /// The "completed" text has its "%1" replaced by used/max, for example "2/5".
    /// </summary>
    private void UpdateCardSlots(CardTypes selectedCardType, UpgradeTypes upgradeType, int cardsForCurrentStage, int maxUpgradeSlot)
    {
        var cards = InventoryController.GetCards(selectedCardType, currentCarData.group, currentCarData.currentStage);

        UpgradeCardCount.text = cards.ToString();

        if (cards > 0 && cardsForCurrentStage < maxUpgradeSlot)
        {
            UseCardButton.SetActive(true);
            FindCardButton.SetActive(false);
        }
        else
        {
            UseCardButton.SetActive(false);
            FindCardButton.SetActive(true);
        }

        // Holds the same count as cards; it is used up one badge at a time so only that many empty
        // slots get a new-card marker.
        int newCardCollectedNotification = InventoryController.GetCards(selectedCardType, currentCarData.group, currentCarData.currentStage);
        UpgradeSlotCount.text = LocalizationManager.GetTranslation("completed").Replace("%1", cardsForCurrentStage + "/" + maxUpgradeSlot);

        for (int a = 0; a < UpgradeSlots.transform.childCount; a++)
        {
            var slot = GetChild.Image(UpgradeSlots, "Slot" + (a + 1));
            var slotIcon = GetChild.Image(UpgradeSlots, "Slot" + (a + 1), "icon");
            var slotNotification = GetChild.Object(UpgradeSlots, "Slot" + (a + 1), "notification");
            slotNotification.SetActive(false);

            if (a < maxUpgradeSlot)
            {
                slot.gameObject.SetActive(true);
                // All visible slots use the icon of the selected upgrade type, indexed by its enum
                // value.
                slotIcon.sprite = UpgradeTypeImages[(int)upgradeType];
                slotIcon.SetNativeSize();

                // The first cardsForCurrentStage slots count as filled; example: 2 used of 5 fills
                // slots 1 and 2.
                if (a + 1 <= cardsForCurrentStage)
                {
                    slot.color = GameColors.upgradeCardActiveColor;
                    slotIcon.color = GameColors.upgradeCardIconActiveColor;
                }
                else
                {
                    slot.color = GameColors.upgradeCardPassiveColor;
                    slotIcon.color = GameColors.upgradeCardIconPassiveColor;

                    if (newCardCollectedNotification > 0)
                    {
                        slotNotification.SetActive(true);
                        newCardCollectedNotification--;
                    }
                }
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Spends one card of the selected type and its coin price to fill one upgrade slot. ENGINE is
    /// the default card type when currentUpgradeType matches none of the cases.
    /// </summary>
    public void UseCardClicked()
    {
        CardTypes cardType = CardTypes.ENGINE;

        switch (currentUpgradeType)
        {
            case UpgradeTypes.ENGINE:
                cardType = CardTypes.ENGINE;
                break;
            case UpgradeTypes.ECU:
                cardType = CardTypes.ECU;
                break;
            case UpgradeTypes.GEARBOX:
                cardType = CardTypes.GEARBOX;
                break;
            case UpgradeTypes.TIRE:
                cardType = CardTypes.TIRE;
                break;
            case UpgradeTypes.TURBO:
                cardType = CardTypes.TURBO;
                break;
            case UpgradeTypes.NITRO:
                cardType = CardTypes.NITRO;
                break;
        }

        int cardCount = InventoryController.GetCards(cardType, currentCarData.group, currentCarData.currentStage);
        if (cardCount > 0)
        {
            // The coin check comes before removing the card, so a failed purchase leaves both the
            // card and the coins untouched.
            if (DataController.instance.coins >= currentCarData.getCardUsePrice(cardType))
            {
                InventoryController.RemoveCards(cardType, currentCarData.group, currentCarData.currentStage, 1);
                DataController.instance.removeCoins(currentCarData.getCardUsePrice(cardType), CoinTransactionType.CARUPGRADE);
                currentCarData.addUpgradeCard(currentUpgradeType);

                // After the car changes, its info, price, tabs, list badges and the menu-wide
                // notifications are all refreshed, because each caches counts that the card just
                // changed.
                UpdateSelectedCarInfo();
                UpgradePrice.text = currentCarData.getCardUsePrice(cardType).ToString();
                SetUpgradeTabs();
                UpdateCarListNotifications();
                UpdateUpgradeTabNotifications();

                MenuController.instance.CheckNotifications();

                // The tutorial step ends by pointing at the back button and closing the upgrade
                // group.
                if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
                {
                    TutorialController.display(TutorialTypes.BACK, GetChild.Button(TopMenuController.instance.backButtonGO), 60);
                    TutorialController.CompletedTutorial(TutorialGroup.UPGRADE);
                }
            }

            else
            {
                // The upgrade tutorial is closed here as well, so it does not keep pointing at a
                // button the player cannot afford to use.
                if (TutorialController.ShouldDisplayTutorial(TutorialGroup.UPGRADE))
                {
                    TutorialController.CompletedTutorial(TutorialGroup.UPGRADE);
                }

                PopupController.display(
                    LocalizationManager.GetTranslation("warning"),
                    LocalizationManager.GetTranslation("notenoughcoinsforitem")
                );
                PopupController.addButton(LocalizationManager.GetTranslation("ok"));
            }
        }
        else
        {
            Debug.Log("Cart yetersiz !!");
        }
    }

    /// <summary>
    /// Spends one DRAW card for the car's group and stage to raise its stage. The tabs are redrawn
    /// in either case, since slot counts and cards depend on the stage.
    /// </summary>
    public void StageUpClicked()
    {
        int cardCount = InventoryController.GetCards(CardTypes.DRAW, currentCarData.group, currentCarData.currentStage);
        if (cardCount > 0)
        {
            InventoryController.RemoveCards(CardTypes.DRAW, currentCarData.group, currentCarData.currentStage, 1);
            currentCarData.increaseStage();

            UpdateSelectedCarInfo();
        }
        else
        {
            Debug.Log("Cart yetersiz !!");
        }

        SetUpgradeTabs();
    }

    private void UpdateCustomizationTabNotifications()
    {
    }

    /// <summary>
    /// Rebuilds the paint swatches for one finish. Old swatches are destroyed first, and only
    /// colors of the given type from allBodyColors get a button. Each color object from the shared
    /// list is given its list index, the created button, its item type and its "selected" marker.
    /// </summary>
    void UpdateCarColors(ColorType colorType = ColorType.Glossy)
    {
        PaintTypeLabel.text = LocalizationManager.GetTranslation("paint_" + colorType.ToString().ToLower());

        if (PaintContainer.childCount > 0)
        {
            for (int a = PaintContainer.childCount - 1; a >= 0; a--)
            {
                Destroy(PaintContainer.GetChild(a).gameObject);
            }
        }

        for (int a = 0; a < AllCarsController.instance.allBodyColors.Length; a++)
        {
            if (AllCarsController.instance.allBodyColors[a].colorType == colorType)
            {
                CarBodyColor bodyColor = AllCarsController.instance.allBodyColors[a];
                bodyColor.index = a;

                GameObject child = Utilities.AddChild(PaintContainer.gameObject, BodyColorPrefab);
                bodyColor.relatedGameObject = child;
                bodyColor.itemType = CustomizeType.PAINT;
                child.GetComponent<Image>().color = bodyColor.baseColor;
                bodyColor.selected = GetChild.Object(child, "selected");
                bodyColor.selected.SetActive(false);

                // bodyColor is declared inside the loop, so each swatch's click handler refers to
                // its own color.
                child.GetComponent<Button>().onClick.AddListener(() =>
                {
                    PaintClicked(bodyColor);
                });
            }
        }

        // Highlights the tab whose child name equals the finish's enum name and greys the others.
        for (int a = 0; a < PaintTabs.childCount; a++)
        {
            Image image = PaintTabs.GetChild(a).GetComponent<Image>();

            if (image.name == colorType.ToString())
            {
                image.color = GameColors.activeColor;
            }
            else
            {
                image.color = GameColors.popupBgColor;
            }

        }
    }

    /// <summary>
    /// Same rebuild as UpdateCarDecals's paint counterpart. The loop starts at index 1 because
    /// entry 0 is the "no decal" item, reached only through DecalClearClicked. Icons are loaded
    /// from Resources "Decals/&lt;folder&gt;/icon".
    /// </summary>
    void UpdateCarDecals(DecalType decalType = DecalType.Stripe)
    {
        DecalTypeLabel.text = LocalizationManager.GetTranslation("decal_" + decalType.ToString().ToLower());

        if (DecalContainer.childCount > 0)
        {
            for (int a = DecalContainer.childCount - 1; a >= 0; a--)
            {
                Destroy(DecalContainer.GetChild(a).gameObject);
            }
        }

        for (int a = 1; a < AllCarsController.instance.allBodyDecals.Length; a++)
        {
            if (AllCarsController.instance.allBodyDecals[a].decalType == decalType)
            {
                CarDecal decal = AllCarsController.instance.allBodyDecals[a];
                decal.index = a;

                GameObject child = Utilities.AddChild(DecalContainer.gameObject, DecalPrefab);
                decal.relatedGameObject = child;
                decal.itemType = CustomizeType.DECAL;

                RawImage img = GetChild.RawImage(child, "icon");
                img.texture = Resources.Load("Decals/" + decal.folder + "/icon") as Texture2D;
                img.SetNativeSize();

                decal.selected = GetChild.Object(child, "selected");
                decal.selected.SetActive(false);

                child.GetComponent<Button>().onClick.AddListener(() =>
                {
                    DecalClicked(decal);
                });
            }
        }


        for (int a = 0; a < DecalTabs.childCount; a++)
        {
            Image image = DecalTabs.GetChild(a).GetComponent<Image>();

            if (image.name == decalType.ToString())
            {
                image.color = GameColors.activeColor;
            }
            else
            {
                image.color = GameColors.popupBgColor;
            }
        }
    }

    /// <summary>
    /// The tire list is built once; later calls return at once because the container already has
    /// children. Icons come from Resources "Tires/&lt;folder&gt;/icon".
    /// </summary>
    void UpdateCarTires()
    {
        if (TireContainer.childCount > 0)
        {
            return;
        }

        for (int a = 0; a < AllCarsController.instance.tires.Count; a++)
        {
            CarTire tireItem = AllCarsController.instance.tires[a];
            tireItem.index = a;

            GameObject child = Utilities.AddChild(TireContainer.gameObject, TirePrefab);
            tireItem.relatedGameObject = child;
            tireItem.itemType = CustomizeType.TIRE;

            RawImage img = GetChild.RawImage(child, "icon");
            img.texture = Resources.Load("Tires/" + tireItem.folder + "/icon") as Texture2D;

            tireItem.selected = GetChild.Object(child, "selected");
            tireItem.selected.SetActive(false);

            child.GetComponent<Button>().onClick.AddListener(() =>
            {
                TireClicked(tireItem);
            });
        }
    }

    /// <summary>
    /// Builds the shared color list once, for whichever of window, neon or caliper is opened first.
    /// Later calls return early, so the itemType set here stays that of the first page, and
    /// ColorClicked sets the real type at click time.
    /// </summary>
    void UpdateColorsForType(CustomizeType type)
    {
        if (ColorContainer.childCount > 0)
        {
            return;
        }

        for (int a = 0; a < AllCarsController.instance.allColors.Length; a++)
        {
            CarColor color = AllCarsController.instance.allColors[a];
            color.index = a;

            GameObject child = Utilities.AddChild(ColorContainer.gameObject, ColorPrefab);
            color.relatedGameObject = child;
            color.itemType = type;
            color.selected = GetChild.Object(child, "selected");

            if (type == CustomizeType.WINDOW || type == CustomizeType.NEON || type == CustomizeType.CALIPER)
            {
                color.selected.SetActive(false);
            }

            child.GetComponent<Button>().onClick.AddListener(() =>
            {
                ColorClicked(color);
            });
        }
    }

    /// <summary>
    /// Opens the customization tabs; Display refreshes the cart for this page.
    /// </summary>
    public void CustomizeButtonClicked()
    {
        MenuController.instance.DisplayScreen(MenuState.CUSTOMIZE, true, StoreTypes.Cases);
        UpdateCustomizationTabNotifications();
        MenuController.instance.CheckNotifications();
    }

    /// <summary>
    /// The int from the UI button is cast straight to CustomizeType, so button values must match
    /// the enum's numbering.
    /// </summary>
    public void CustomizationTabClicked(int type)
    {
        MenuController.instance.DisplayScreen(MenuState.CUSTOMIZETYPE, true, StoreTypes.Cases);
        ShowCustomization((CustomizeType)type);
    }

    /// <summary>
    /// Toggles the finish dropdown open or closed.
    /// </summary>
    public void PaintTabSelectClicked()
    {
        PaintTabs.gameObject.SetActive(!PaintTabs.gameObject.activeSelf);
    }

    /// <summary>
    /// Closes the dropdown and rebuilds the swatches for the chosen finish; the int is cast to
    /// ColorType.
    /// </summary>
    public void PaintTabClicked(int colorType)
    {
        PaintTabs.gameObject.SetActive(false);
        UpdateCarColors((ColorType)colorType);
    }

    public void DecalTabSelectClicked()
    {
        DecalTabs.gameObject.SetActive(!DecalTabs.gameObject.activeSelf);
    }

    public void DecalTabClicked(int decalType)
    {
        DecalTabs.gameObject.SetActive(false);
        UpdateCarDecals((DecalType)decalType);
    }

    /// <summary>
    /// Hides every list, remembers the type, then builds and shows the matching list and moves the
    /// camera to the relevant part of the car.
    /// </summary>
    private void ShowCustomization(CustomizeType type)
    {
        HideAllCustomizations();
        currentCustomizeType = type;

        switch (type)
        {
            case CustomizeType.PAINT:
                UpdateCarColors(ColorType.Glossy);
                PaintList.SetActive(true);
                cameraController.SetCameraType(CameraType.CARS);
                break;
            case CustomizeType.DECAL:
                UpdateCarDecals(DecalType.Stripe);
                DecalList.SetActive(true);
                cameraController.SetCameraType(CameraType.CARS);
                break;
            case CustomizeType.TIRE:
                UpdateCarTires();
                TireList.SetActive(true);
                cameraController.SetCameraType(CameraType.TIRES);
                break;
            case CustomizeType.WINDOW:
                cameraController.SetCameraType(CameraType.WINDOW);
                UpdateColorsForType(currentCustomizeType);
                ColorList.SetActive(true);
                break;
            case CustomizeType.CALIPER:
                cameraController.SetCameraType(CameraType.TIRES);
                UpdateColorsForType(currentCustomizeType);
                ColorList.SetActive(true);
                break;
            case CustomizeType.NEON:
                cameraController.SetCameraType(CameraType.CARS);
                UpdateColorsForType(currentCustomizeType);
                ColorList.SetActive(true);
                break;
        }
    }

    void HideAllCustomizations()
    {
        PaintList.SetActive(false);
        DecalList.SetActive(false);
        TireList.SetActive(false);
        ColorList.SetActive(false);
        PackageList.SetActive(false);
    }

    void PaintClicked(CarBodyColor colorItem)
    {
        AddToShopCart(colorItem);
    }

    void DecalClicked(CarDecal decal)
    {
        AddToShopCart(decal);
    }

    /// <summary>
    /// Entry 0 of allBodyDecals is skipped by UpdateCarDecals, so its itemType is set here before
    /// it goes to the cart.
    /// </summary>
    public void DecalClearClicked() {
        CarDecal decal = AllCarsController.instance.allBodyDecals[0];
        decal.itemType = CustomizeType.DECAL;
        AddToShopCart(decal);
    }

    void TireClicked(CarTire tire)
    {
        AddToShopCart(tire);
    }

    /// <summary>
    /// ColorClicked works on the result of Copy() and sets its itemType from currentCustomizeType,
    /// because the color buttons are built once and keep the type of whichever color page built
    /// them.
    /// </summary>
    void ColorClicked(CarColor color)
    {
        color = color.Copy();
        color.itemType = currentCustomizeType;
        AddToShopCart(color);
    }

    /// <summary>
    /// Prices the item from the car's group, replaces any cart item of the same type and redraws
    /// the cart. The multiplier is the group's enum value plus one, so the first group pays the
    /// base price.
    /// </summary>
    void AddToShopCart(GarageItem item)
    {
        int priceMultiplier = ((int)currentCarData.group) + 1;

        if (item.itemType == CustomizeType.DECAL)
        {
            // A decal whose folder is "0" costs nothing; any other decal costs 600 times the
            // multiplier times its decal type index plus one.
            if (((CarDecal)item).folder == "0")
            {
                item.price = 0;
            }
            else
            {
                item.price = decalPrice * priceMultiplier * (((int)((CarDecal)item).decalType) + 1);
            }
        }
        else if (item.itemType == CustomizeType.TIRE)
        {
            // Tires have one price per group: 500 times the multiplier, for example 1500 for group
            // index 2.
            item.price = tirePrice * priceMultiplier;
        }
        else
        {
            // Paint and every other remaining type are priced here: 300 times the multiplier times
            // the color type index plus one. Example: group index 2 and color type index 1 give
            // 300 × 3 × 2 = 1800.
            item.price = paintPrice * priceMultiplier * (((int)((CarBodyColor)item).colorType) + 1);
        }

        // Walking backwards keeps indexes valid while removing, and removing every same-type item
        // keeps one item per type, so clicking a second paint replaces the first.
        for (int i = shopCartItems.Count - 1; i >= 0; i--)
        {
            GarageItem shopItem = shopCartItems[i];
            if (shopItem.itemType == item.itemType)
            {
                shopCartItems.Remove(shopItem);
            }
        }

        shopCartItems.Add(item);

        UpdateShopCart();
    }

    /// <summary>
    /// Removing an item redraws the cart, which resets the preview to saved values and re-applies
    /// what is left.
    /// </summary>
    void RemoveAtShopCart(GarageItem item)
    {
        shopCartItems.Remove(item);
        UpdateShopCart();
    }

    /// <summary>
    /// Redraws the cart and the preview. The model is first reset to its saved paint, decal and
    /// tires, then each cart item is shown as a row and applied to the model. Paint is applied in
    /// its own first loop; the second loop handles the other types and adds every item's price into
    /// the total.
    /// </summary>
    void UpdateShopCart()
    {
        if (shopCartItems == null)
            shopCartItems = new List<GarageItem>();

        HideAllShopCartProducts();
        SetCarDefaultCustomizations();

        shopCartTotalPrice = 0;

        foreach (var product in shopCartItems)
        {
            if (product.itemType == CustomizeType.PAINT)
            {
                ProductPaint.SetActive(true);
                GetChild.Text(ProductPaint, "price").text = product.price.ToString("N0");
                // Listeners are cleared before adding, so repeated redraws leave one remove
                // handler per row bound to the current item.
                GetChild.Button(ProductPaint, "removeButton").onClick.RemoveAllListeners();
                GetChild.Button(ProductPaint, "removeButton").onClick.AddListener(() =>
                {
                    RemoveAtShopCart(product);
                });
                SetCarBodyColor(currentCar, (CarBodyColor)product);
            }
        }

        foreach (var product in shopCartItems)
        {
            var itemType = product.itemType;
            switch (itemType)
            {
                case CustomizeType.DECAL:
                    ProductDecal.SetActive(true);
                    GetChild.Text(ProductDecal, "price").text = product.price.ToString("N0");
                    GetChild.Button(ProductDecal, "removeButton").onClick.RemoveAllListeners();
                    GetChild.Button(ProductDecal, "removeButton").onClick.AddListener(() =>
                    {
                        RemoveAtShopCart(product);
                    });
                    SetCarBodyDecal(currentCar, (CarDecal)product);
                    break;
                case CustomizeType.TIRE:
                    ProductTire.SetActive(true);
                    GetChild.Text(ProductTire, "price").text = product.price.ToString("N0");
                    GetChild.Button(ProductTire, "removeButton").onClick.RemoveAllListeners();
                    GetChild.Button(ProductTire, "removeButton").onClick.AddListener(() =>
                    {
                        RemoveAtShopCart(product);
                    });
                    SetCarTires(currentCar, (CarTire)product);
                    break;
                // Window, neon and caliper items show a cart row but are not applied to the
                // preview model in this method.
                case CustomizeType.WINDOW:
                    ProductWindowColor.SetActive(true);
                    GetChild.Text(ProductWindowColor, "price").text = product.price.ToString("N0");
                    GetChild.Button(ProductWindowColor, "removeButton").onClick.RemoveAllListeners();
                    GetChild.Button(ProductWindowColor, "removeButton").onClick.AddListener(() =>
                    {
                        RemoveAtShopCart(product);
                    });
                    break;
                case CustomizeType.NEON:
                    ProductNeonColor.SetActive(true);
                    GetChild.Text(ProductNeonColor, "price").text = product.price.ToString("N0");
                    GetChild.Button(ProductNeonColor, "removeButton").onClick.RemoveAllListeners();
                    GetChild.Button(ProductNeonColor, "removeButton").onClick.AddListener(() =>
                    {
                        RemoveAtShopCart(product);
                    });
                    break;
                case CustomizeType.CALIPER:
                    ProductCaliperColor.SetActive(true);
                    GetChild.Text(ProductCaliperColor, "price").text = product.price.ToString("N0");
                    GetChild.Button(ProductCaliperColor, "removeButton").onClick.RemoveAllListeners();
                    GetChild.Button(ProductCaliperColor, "removeButton").onClick.AddListener(() =>
                    {
                        RemoveAtShopCart(product);
                    });
                    break;
            }

            shopCartTotalPrice += product.price;
        }

        // The buy button and a "product" title with the item count appear only when the cart is
        // not empty; otherwise the title shows the "empty" text.
        if (shopCartItems.Count > 0)
        {
            ShopBuyButton.SetActive(true);
            GetChild.Text(ShopCart, "Title", "label").text = LocalizationManager.GetTranslation("product").Replace("%1", shopCartItems.Count.ToString());
        }
        else
        {
            ShopBuyButton.SetActive(false);
            GetChild.Text(ShopCart, "Title", "label").text = LocalizationManager.GetTranslation("empty");
        }

        GetChild.Text(ShopBuyButton, "TotalCost").text = shopCartTotalPrice.ToString("N0");
       
    }

    /// <summary>
    /// Also hides the buy button; UpdateShopCart turns it back on when the cart has items.
    /// </summary>
    public void HideAllShopCartProducts()
    {
        ProductPaint.SetActive(false);
        ProductDecal.SetActive(false);
        ProductTire.SetActive(false);
        ProductWindowColor.SetActive(false);
        ProductCaliperColor.SetActive(false);
        ProductNeonColor.SetActive(false);
        ShopBuyButton.SetActive(false);
    }

    /// <summary>
    /// Charges the whole cart at once and writes each item into the car's saved data. Clearing the
    /// cart and redrawing then shows the model with the newly saved look. When coins fall short, a
    /// popup is shown and nothing changes. The list photo is re-rendered after either outcome.
    /// </summary>
    public void ShopBuyButtonClicked()
    {
        if (DataController.instance.coins >= shopCartTotalPrice)
        {
            DataController.instance.removeCoins(shopCartTotalPrice, CoinTransactionType.GARAGEITEM);
            foreach (var item in shopCartItems)
            {
                switch (item.itemType)
                {
                    case CustomizeType.PAINT:
                        currentCar.carData.currentBodyColor = (CarBodyColor)item;
                        break;
                    case CustomizeType.DECAL:
                        currentCar.carData.currentBodyDecal = (CarDecal)item;
                        break;
                    case CustomizeType.TIRE:
                        currentCar.carData.currentTire = (CarTire)item;
                        break;
                    case CustomizeType.WINDOW:
                        currentCar.carData.currentWindowColor = (CarColor)item;
                        break;
                    case CustomizeType.NEON:
                        currentCar.carData.currentNeonColor = (CarColor)item;
                        break;
                    case CustomizeType.CALIPER:
                        currentCar.carData.currentCaliperColor = (CarColor)item;
                        break;
                }
            }

            shopCartItems.Clear();
            UpdateShopCart();
        }
        else
        {
            PopupController.display(
                    LocalizationManager.GetTranslation("warning"),
                    LocalizationManager.GetTranslation("notenoughcoinsforitem")
                );
            PopupController.addButton(LocalizationManager.GetTranslation("ok"));
        }

        UpdateCustomizationTabNotifications();
        MenuController.instance.CheckNotifications();
        UpdateCarListPhoto(currentCar.carData);
    }

    /// <summary>
    /// Puts the saved paint, decal and tires back on the model. The cart keeps its items unless
    /// clearShopCart is true.
    /// </summary>
    public void CancelShopping(bool clearShopCart = false)
    {
        SetCarBodyColor(currentCar, currentCar.carData.currentBodyColor);
        SetCarBodyDecal(currentCar, currentCar.carData.currentBodyDecal);
        SetCarTires(currentCar, currentCar.carData.currentTire);

        if (clearShopCart)
        {
            shopCartItems.Clear();
            UpdateShopCart();
        }
    }

    /// <summary>
    /// The fuel event is subscribed only while enabled and removed in OnDisable, so a disabled
    /// garage does not react to fuel changes.
    /// </summary>
    private void OnEnable()
    {
        FuelManager.fuelChanged += FuelChanged;
    }

    private void OnDisable()
    {
        FuelManager.fuelChanged -= FuelChanged;
    }
}
