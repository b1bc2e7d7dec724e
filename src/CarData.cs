/*
 * CarData holds a car's fixed definition (stat ranges, upgrade slot counts, default customization
 * indices, price, level lock). Per-car progress lives in ObscuredPrefs under keys ending in
 * uniqueId: stage, fuel, upgrade card totals, chosen customizations and plate. topSpeed,
 * acceleration and nitro combine currentStage with getCardsForCurrentStage, and currentPR sums
 * those three. Customization getters turn a stored index into an entry of the AllCarsController
 * lists, and setters store that entry's index. uniqueId must be assigned before any prefs-backed
 * member is used, because neither serialization nor the constructor fills it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class CarData
{
	/// <summary>
	/// Every prefs key is built from this value; if it stays null, string concatenation yields keys
	/// such as "stage_" that all such cars would share.
	/// </summary>
	[System.NonSerialized]
	public string
		uniqueId;

	public string
		model;
	public string
		name;

	public CarGroups
		group;

	public float
		baseTopSpeed;
	public float
		maxTopSpeed;
	public float
		baseAcceleration;
	public float
		maxAcceleration;
	public float
		baseNitro;
	public float
		maxNitro;

	public int
		baseStage;
	public int
		maxStage;
	public int
		maxFuel;

	public int
		draws;
	public int
		price;
	public int
		levelLock;

	public bool
		isVisible;

	[Header("Upgrade Values")]
	public int
		engineSlotCount;
	public int
		ecuSlotCount;
	public int
		gearboxSlotCount;
	public int
		tireSlotCount;
	public int
		turboSlotCount;
	public int
		nitroSlotCount;

	[Header("Default Customizations")]
	public int
		defaultTire;
	public int
		defaultBodyColor;
	public int
		defaultTireColor;
	public int
		defaultWindowColor;
	public int
		defaultCaliperColor;
	public int
		defaultNeonColor;
	public int
		defaultBodyDecal;
	public int
		defaultTireDecal;
	public int
		defaultWindowDecal;


	/// <summary>
	/// Copies every definition field except uniqueId; with null, all fields keep their default
	/// values.
	/// </summary>
	public CarData(CarData newData = null)
	{
		if (newData != null)
		{
			model = newData.model;
			name = newData.name;
			price = newData.price;
			baseStage = newData.baseStage;
			maxStage = newData.maxStage;
			group = newData.group;
			levelLock = newData.levelLock;
			draws = newData.draws;

			// Car Values
			baseTopSpeed = newData.baseTopSpeed;
			maxTopSpeed = newData.maxTopSpeed;
			baseAcceleration = newData.baseAcceleration;
			maxAcceleration = newData.maxAcceleration;
			baseNitro = newData.baseNitro;
			maxNitro = newData.maxNitro;

			maxFuel = newData.maxFuel;

			// Upgrade Values
			engineSlotCount = newData.engineSlotCount;
			ecuSlotCount = newData.ecuSlotCount;
			gearboxSlotCount = newData.gearboxSlotCount;
			tireSlotCount = newData.tireSlotCount;
			turboSlotCount = newData.turboSlotCount;
			nitroSlotCount = newData.nitroSlotCount;

			defaultBodyColor = newData.defaultBodyColor;
			defaultTireColor = newData.defaultTireColor;
			defaultWindowColor = newData.defaultWindowColor;
			defaultCaliperColor = newData.defaultCaliperColor;
			defaultNeonColor = newData.defaultNeonColor;
			defaultBodyDecal = newData.defaultBodyDecal;
			defaultTireDecal = newData.defaultTireDecal;
			defaultWindowDecal = newData.defaultWindowDecal;
			defaultTire = newData.defaultTire;
			isVisible = newData.isVisible;
		}
	}

	public bool
		isAvailable
	{
		get
		{
			// Reads the player level from the DataController singleton, so that instance must
			// exist when this is read.
			return (DataController.instance.playerLevel >= levelLock);
		}
	}

	public int
		currentStage
	{
		get
		{
			// A car with no saved stage, or a saved stage below baseStage, reads as baseStage.
			int stage = ObscuredPrefs.GetInt("stage_" + uniqueId, 0);
			if (stage < baseStage)
			{
				stage = baseStage;
			}
			return stage;
		}
	}

	public int
		currentPR
	{
		get
		{
			// The int cast truncates the float sum, e.g. 120.4 + 250.9 + 80.5 = 451.8 becomes 451.
			return (int)(acceleration + topSpeed + nitro);
		}
	}

	public int
		currentFuel
	{
		get
		{
			// A car with no saved fuel reads as full (maxFuel).
			return ObscuredPrefs.GetInt("fuel_" + uniqueId, maxFuel);
		}
	}

	public void addFuel(int count, bool force = false)
	{
		int targetCount = currentFuel + count;
		// With force the total may exceed maxFuel; without it the result is capped at maxFuel, but
		// it has no lower bound here.
		if (!force)
		{
			targetCount = Mathf.Min(targetCount, maxFuel);
		}
		ObscuredPrefs.SetInt("fuel_" + uniqueId, targetCount);
	}

	public void useFuel(int count)
	{
		// Fuel is floored at 0, so using more than is left empties the tank instead of going
		// negative.
		int targetCount = Mathf.Max(currentFuel - count, 0);
		ObscuredPrefs.SetInt("fuel_" + uniqueId, targetCount);
	}

	public float topSpeed
	{
		get
		{
			// ratio is 1 at baseStage and grows by 1 for each stage above it.
			float ratio = (currentStage - baseStage) + 1;
			// Engine and ECU each weigh half. Example: baseTopSpeed 100, maxTopSpeed 200, at
			// baseStage with 3 of 6 engine cards and 0 ECU cards: engineValue 0.25, so the result
			// is 125.
			float engineValue = (float)getCardsForCurrentStage(CardTypes.ENGINE) / engineSlotCount * .5f;
			float ecuValue = (float)getCardsForCurrentStage(CardTypes.ECU) / ecuSlotCount * .5f;
			float calculated = engineValue * ratio + ecuValue * ratio;
			return baseTopSpeed + (maxTopSpeed - baseTopSpeed) * calculated;
		}
	}

	public float acceleration
	{
		get
		{
			float ratio = (currentStage - baseStage) + 1;
			// Gearbox weighs 0.7 and tires 0.3 of the acceleration range.
			float gearboxValue = (float)getCardsForCurrentStage(CardTypes.GEARBOX) / gearboxSlotCount * .7f;
			float tireValue = (float)getCardsForCurrentStage(CardTypes.TIRE) / tireSlotCount * .3f;
			float calculated = gearboxValue * ratio + tireValue * ratio;
			return baseAcceleration + (maxAcceleration - baseAcceleration) * calculated;
		}
	}

	public float nitro
	{
		get
		{
			float ratio = (currentStage - baseStage) + 1;
			// Nitro cards weigh 0.6 and turbo 0.4 of the nitro range.
			float nitroValue = (float)getCardsForCurrentStage(CardTypes.NITRO) / nitroSlotCount * .6f;
			float turboValue = (float)getCardsForCurrentStage(CardTypes.TURBO) / turboSlotCount * .4f;
			float calculated = nitroValue * ratio + turboValue * ratio;
			return baseNitro + (maxNitro - baseNitro) * calculated;
		}
	}

	public int getCardsForCurrentStage(CardTypes cardType)
	{
		if (cardType == CardTypes.ENGINE)
		{
			// Stored card counts are cumulative across stages, so one full set of slots is
			// subtracted for each stage above baseStage. Example: 6 engine slots, one stage above
			// base, 8 stored gives 2. Card types not listed here give 0.
			return ObscuredPrefs.GetInt("engineCards_" + uniqueId, 0) - (currentStage - baseStage) * engineSlotCount;
		}
		else if (cardType == CardTypes.ECU)
		{
			return ObscuredPrefs.GetInt("ecuCards_" + uniqueId, 0) - (currentStage - baseStage) * ecuSlotCount;
		}
		else if (cardType == CardTypes.GEARBOX)
		{
			return ObscuredPrefs.GetInt("gearboxCards_" + uniqueId, 0) - (currentStage - baseStage) * gearboxSlotCount;
		}
		else if (cardType == CardTypes.TIRE)
		{
			return ObscuredPrefs.GetInt("tireCards_" + uniqueId, 0) - (currentStage - baseStage) * tireSlotCount;
		}
		else if (cardType == CardTypes.TURBO)
		{
			return ObscuredPrefs.GetInt("turboCards_" + uniqueId, 0) - (currentStage - baseStage) * turboSlotCount;
		}
		else if (cardType == CardTypes.NITRO)
		{
			return ObscuredPrefs.GetInt("nitroCards_" + uniqueId, 0) - (currentStage - baseStage) * nitroSlotCount;
		}
		else
		{
			return 0;
		}
	}

	public int getCardUsePrice(CardTypes cardType)
	{
		// A coefficient of 100 is used for any type not listed; a lower coefficient makes each
		// extra card cost more.
		float coefficient = 100f;
		if (cardType == CardTypes.ENGINE)
		{
			coefficient = 40f;
		}
		else if (cardType == CardTypes.ECU)
		{
			coefficient = 60f;
		}
		else if (cardType == CardTypes.GEARBOX)
		{
			coefficient = 50f;
		}
		else if (cardType == CardTypes.TIRE)
		{
			coefficient = 70f;
		}
		else if (cardType == CardTypes.TURBO)
		{
			coefficient = 100f;
		}
		else if (cardType == CardTypes.NITRO)
		{
			coefficient = 80f;
		}
		// Example: price 33000, ENGINE, 0 cards: 33000/33 = 1000, plus 1*33000/40 = 825, so
		// 1825/100 floors to 18, giving 1800. (cards+1)*price is an int product before the float
		// division.
		return Mathf.FloorToInt((price / 33f + (getCardsForCurrentStage(cardType) + 1) * price / coefficient) / 100f) * 100;
	}

	/// <summary>
	/// Maps a card type to its slot count; unlisted types give 0. The UpgradeTypes overload below
	/// does the same.
	/// </summary>
	public int getSlotCount(CardTypes cardType)
	{
		int slotCount = 0;
		if (cardType == CardTypes.ENGINE)
		{
			slotCount = engineSlotCount;
		}
		else if (cardType == CardTypes.ECU)
		{
			slotCount = ecuSlotCount;
		}
		else if (cardType == CardTypes.GEARBOX)
		{
			slotCount = gearboxSlotCount;
		}
		else if (cardType == CardTypes.TIRE)
		{
			slotCount = tireSlotCount;
		}
		else if (cardType == CardTypes.TURBO)
		{
			slotCount = turboSlotCount;
		}
		else if (cardType == CardTypes.NITRO)
		{
			slotCount = nitroSlotCount;
		}
		return slotCount;
	}

	public int getSlotCount(UpgradeTypes upgradeType)
	{
		int slotCount = 0;
		if (upgradeType == UpgradeTypes.ENGINE)
		{
			slotCount = engineSlotCount;
		}
		else if (upgradeType == UpgradeTypes.ECU)
		{
			slotCount = ecuSlotCount;
		}
		else if (upgradeType == UpgradeTypes.GEARBOX)
		{
			slotCount = gearboxSlotCount;
		}
		else if (upgradeType == UpgradeTypes.TIRE)
		{
			slotCount = tireSlotCount;
		}
		else if (upgradeType == UpgradeTypes.TURBO)
		{
			slotCount = turboSlotCount;
		}
		else if (upgradeType == UpgradeTypes.NITRO)
		{
			slotCount = nitroSlotCount;
		}
		return slotCount;
	}

	public void increaseStage()
	{
		// Writes currentStage + 1, so an unsaved car moves from baseStage to baseStage + 1. Card
		// totals are not reset, which is why getCardsForCurrentStage subtracts completed stages.
		ObscuredPrefs.SetInt("stage_" + uniqueId, currentStage + 1);
	}

	public void addUpgradeCard(UpgradeTypes upgradeType)
	{
		// The key is the lowercased enum name plus "Cards_", e.g. ENGINE becomes "engineCards_".
		// It has to match the keys read in getCardsForCurrentStage for the card to count.
		ObscuredPrefs.SetInt(upgradeType.ToString().ToLower() + "Cards_" + uniqueId, ObscuredPrefs.GetInt(upgradeType.ToString().ToLower() + "Cards_" + uniqueId, 0) + 1);
	}

	public CarBodyColor
		currentBodyColor
	{
		get
		{
			// The stored index defaults to defaultBodyColor. The setter saves value.index, so that
			// index must equal the entry's position in allBodyColors.
			int value = ObscuredPrefs.GetInt("carCurrentBodyColor_" + uniqueId, defaultBodyColor);
			return AllCarsController.instance.allBodyColors[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentBodyColor_" + uniqueId, value.index);
		}
	}

	public CarTireColor
		currentTireColor
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentTireColor_" + uniqueId, defaultTireColor);
			return AllCarsController.instance.allTireColors[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentTireColor_" + uniqueId, value.index);
		}
	}

	public CarColor
		currentWindowColor
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentWindowColor_" + uniqueId, defaultWindowColor);
			// Window, caliper and neon colors all index the shared allColors list.
			return AllCarsController.instance.allColors[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentWindowColor_" + uniqueId, value.index);
		}
	}

	public CarColor
		currentCaliperColor
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentCaliperColor_" + uniqueId, defaultCaliperColor);
			return AllCarsController.instance.allColors[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentCaliperColor_" + uniqueId, value.index);
		}
	}

	public CarColor
		currentNeonColor
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentNeonColor_" + uniqueId, defaultNeonColor);
			return AllCarsController.instance.allColors[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentNeonColor_" + uniqueId, value.index);
		}
	}

	public CarDecal
		currentBodyDecal
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentBodyDecal_" + uniqueId, defaultBodyDecal);
			// Each decal slot indexes its own list: body, tire and window decals are stored
			// separately.
			return AllCarsController.instance.allBodyDecals[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentBodyDecal_" + uniqueId, value.index);
		}
	}

	public CarDecal
		currentTireDecal
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentTireDecal_" + uniqueId, defaultTireDecal);
			return AllCarsController.instance.allTireDecals[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentTireDecal_" + uniqueId, value.index);
		}
	}

	public CarDecal
		currentWindowDecal
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentWindowDecal_" + uniqueId, defaultWindowDecal);
			return AllCarsController.instance.allWindowDecals[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentWindowDecal_" + uniqueId, value.index);
		}
	}

	public CarTire
		currentTire
	{
		get
		{
			int value = ObscuredPrefs.GetInt("carCurrentTires_" + uniqueId, defaultTire);
			// Tires index AllCarsController.tires under the key "carCurrentTires_".
			return AllCarsController.instance.tires[value];
		}
		set
		{
			ObscuredPrefs.SetInt("carCurrentTires_" + uniqueId, value.index);
		}
	}

	public string
		currentPlate
	{
		get
		{
			// "_EMPTY_" marks a plate that was never stored; the first read saves the fixed
			// default plate so later reads return the stored value.
			string value = ObscuredPrefs.GetString("carPlate_" + uniqueId, "_EMPTY_");
			if (value.Equals("_EMPTY_"))
			{
				ObscuredPrefs.SetString("carPlate_" + uniqueId, "GARNODOR");
				return "GARNODOR";
			}
			return value;
		}
		set
		{
			ObscuredPrefs.SetString("carPlate_" + uniqueId, value);
		}
	}
}

/// <summary>
/// Pairs a car's data with the RawImage it is to be shown in; this class has no behavior of its
/// own.
/// </summary>
public class RenderQueue
{
	public CarData carData;
	public UnityEngine.UI.RawImage image;
}
