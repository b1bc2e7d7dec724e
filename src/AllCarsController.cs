using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The car catalogue with its colours, decals and tires (Resources Data/Cars), and the player's cars.
/// Owned cars are kept as a list of MyCarId in ObscuredPrefs "myCars"; a car's uniqueId is its model,
/// so one car of each model can be owned and an id also names the Cars/ prefab. A new player owns the
/// first catalogue car.
/// </summary>
public class AllCarsController : MonoBehaviour
{
	public delegate void carChangedHandler(string carModel);
	public static event carChangedHandler carChanged;

	public CarData[] cars;
	public List<CarData> myCars;
	public Sprite[] classIcons;
	public Sprite[] classBigIcons;
	public Sprite[] classSmallIcons;
	public CarBodyColor[] allBodyColors;
	public CarDecal[] allBodyDecals;
	public CarColor[] allColors;
	public CarTireColor[] allTireColors;
	public CarDecal[] allTireDecals;
	public CarDecal[] allWindowDecals;
	public List<CarTire> tires;

	private static AllCarsController _instance;

	public static AllCarsController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AllCarsController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The selected car's uniqueId; a change is told through carChanged with the car's model.
	/// </summary>
	public static string currentCarId
	{
		get { return PlayerPrefs.GetString("currentCarId", string.Empty); }
		set
		{
			if (value == currentCarId)
			{
				return;
			}
			PlayerPrefs.SetString("currentCarId", value);
			if (carChanged != null)
			{
				CarData car = GetMyCarWithId(value);
				carChanged(car != null ? car.model : value);
			}
		}
	}

	private void Awake()
	{
		_instance = this;
		JsonConvert.PopulateObject(Resources.Load<TextAsset>("Data/Cars").text, this);
		foreach (GarageItem[] list in new GarageItem[][] { allBodyColors, allBodyDecals, allColors, allTireDecals, allWindowDecals, tires.ToArray() })
		{
			for (int i = 0; i < list.Length; i++)
			{
				list[i].index = i;
			}
		}
		for (int i = 0; i < allTireColors.Length; i++)
		{
			allTireColors[i].index = i;
		}
		string[] groups = System.Enum.GetNames(typeof(CarGroups));
		classIcons = groups.Select(g => Resources.Load<Sprite>("Classes/" + g)).ToArray();
		classBigIcons = groups.Select(g => Resources.Load<Sprite>("Classes/" + g + "_big")).ToArray();
		classSmallIcons = groups.Select(g => Resources.Load<Sprite>("Classes/" + g + "_small")).ToArray();
		LoadMyCars();
	}

	/// <summary>
	/// Rebuilds myCars from the saved ids, leaving out free cars whose time is over.
	/// </summary>
	private void LoadMyCars()
	{
		string saved = ObscuredPrefs.GetString("myCars", string.Empty);
		List<MyCarId> ids = saved == string.Empty
			? new List<MyCarId> { new MyCarId { uniqueId = cars[0].model, model = cars[0].model, name = cars[0].name } }
			: JsonConvert.DeserializeObject<List<MyCarId>>(saved);
		int now = Utilities.currentTimeStamp;
		myCars = ids.Where(id => ObscuredPrefs.GetInt("freeUntil_" + id.uniqueId, 0) == 0 || ObscuredPrefs.GetInt("freeUntil_" + id.uniqueId, 0) > now)
			.Select(id => new CarData(GetCarWithModel(id.model)) { uniqueId = id.uniqueId, name = id.name }).ToList();
		SaveMyCars();
		if (GetMyCarWithId(currentCarId) == null && myCars.Count > 0)
		{
			currentCarId = myCars[0].uniqueId;
		}
	}

	private void SaveMyCars()
	{
		ObscuredPrefs.SetString("myCars", JsonConvert.SerializeObject(myCars.Select(c => new MyCarId { uniqueId = c.uniqueId, model = c.model, name = c.name })));
	}

	public static CarData GetMyCarWithId(string uniqueId)
	{
		return instance.myCars.Find(c => c.uniqueId == uniqueId);
	}

	public static CarData GetCarWithModel(string model)
	{
		return instance.cars.FirstOrDefault(c => c.model == model);
	}

	/// <summary>
	/// A racer's car: its stats placed between base and max by difficulty (0..1).
	/// </summary>
	public static CachedCarData GetCachedCarDataForDifficulty(string model, float difficulty)
	{
		CarData car = GetCarWithModel(model);
		CachedCarData data = new CachedCarData(car);
		data.upgradedTopSpeed = Mathf.Lerp(car.baseTopSpeed, car.maxTopSpeed, difficulty);
		data.upgradedAcceleration = Mathf.Lerp(car.baseAcceleration, car.maxAcceleration, difficulty);
		data.upgradedNitro = Mathf.Lerp(car.baseNitro, car.maxNitro, difficulty);
		return data;
	}

	public static int GetPRankForDifficulty(string model, float difficulty)
	{
		CachedCarData data = GetCachedCarDataForDifficulty(model, difficulty);
		return (int)(data.upgradedAcceleration + data.upgradedTopSpeed + data.upgradedNitro);
	}

	/// <summary>
	/// The number of inventory cards the car can use now: cards of its group and stage, up to its free slots.
	/// </summary>
	public int UpgradableCardCount(CarData car)
	{
		int count = 0;
		for (CardTypes type = CardTypes.ENGINE; type <= CardTypes.NITRO; type++)
		{
			count += Mathf.Max(0, Mathf.Min(InventoryController.GetCards(type, car.group, car.currentStage), car.getSlotCount(type) - car.getCardsForCurrentStage(type)));
		}
		return count;
	}

	/// <summary>
	/// Lends a car of that model until the given Unix time, unless the player owns it for good.
	/// </summary>
	public void SetCarFreeUntil(string carId, int unixTime)
	{
		CarData car = GetMyCarWithId(carId);
		if (car != null && ObscuredPrefs.GetInt("freeUntil_" + carId, 0) == 0)
		{
			return;
		}
		ObscuredPrefs.SetInt("freeUntil_" + carId, unixTime);
		if (car == null)
		{
			myCars.Add(new CarData(GetCarWithModel(carId)) { uniqueId = carId });
			SaveMyCars();
			if (GarageController.instance != null)
			{
				GarageController.instance.ListMyCars();
			}
		}
	}
}
