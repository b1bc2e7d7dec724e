using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's cards and cases. Cards are counted per type, car group and stage in ObscuredPrefs
/// "cards_TYPE_GROUP_STAGE"; cases are a JSON list in ObscuredPrefs "cases". The icons, indexed by
/// CardTypes, are Resources Cards/TYPE and Cards/TYPE_small.
/// </summary>
public class InventoryController : MonoBehaviour
{
	public Sprite[] cardIcons;
	public Sprite[] cardSmallIcons;

	private static InventoryController _instance;

	public static InventoryController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<InventoryController>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		string[] types = System.Enum.GetNames(typeof(CardTypes));
		cardIcons = types.Select(t => Resources.Load<Sprite>("Cards/" + t)).ToArray();
		cardSmallIcons = types.Select(t => Resources.Load<Sprite>("Cards/" + t + "_small")).ToArray();
	}

	private static string CardKey(CardTypes type, CarGroups group, int stage)
	{
		return "cards_" + type + "_" + group + "_" + stage;
	}

	public static int GetCards(CardTypes type, CarGroups group, int stage)
	{
		return ObscuredPrefs.GetInt(CardKey(type, group, stage), 0);
	}

	public static void AddCard(Card card)
	{
		ObscuredPrefs.SetInt(CardKey(card.type, card.carGroup, card.stage), GetCards(card.type, card.carGroup, card.stage) + card.count);
	}

	public static void RemoveCards(CardTypes type, CarGroups group, int stage, int count)
	{
		ObscuredPrefs.SetInt(CardKey(type, group, stage), Mathf.Max(0, GetCards(type, group, stage) - count));
	}

	private static List<Case> _cases;
	private static string _casesSaved;

	/// <summary>
	/// The owned cases, loaded again only when the saved list changed (a reset); RemoveCase takes one of these same objects.
	/// </summary>
	public static List<Case> cases
	{
		get
		{
			string saved = ObscuredPrefs.GetString("cases", "[]");
			if (_cases == null || saved != _casesSaved)
			{
				_cases = JsonConvert.DeserializeObject<List<Case>>(saved);
				_casesSaved = saved;
			}
			return _cases;
		}
	}

	public static void AddCase(Case newCase)
	{
		cases.Add(newCase);
		ObscuredPrefs.SetString("cases", _casesSaved = JsonConvert.SerializeObject(cases));
	}

	public static void RemoveCase(Case oldCase)
	{
		cases.Remove(oldCase);
		ObscuredPrefs.SetString("cases", _casesSaved = JsonConvert.SerializeObject(cases));
	}

	public static InventoryItemType GetCardTag(CardTypes type)
	{
		if (type == CardTypes.DRAW)
		{
			return InventoryItemType.DRAW;
		}
		return type <= CardTypes.NITRO ? InventoryItemType.UPGRADE : InventoryItemType.CUSTOMIZATION;
	}

	/// <summary>
	/// Colours the children Star1..N: active up to currentStage, passive up to maxStage, then invisible.
	/// </summary>
	public static void SetCardStageStars(GameObject stars, int currentStage, int maxStage)
	{
		for (int a = 0; a < stars.transform.childCount; a++)
		{
			Image star = GetChild.Image(stars, "Star" + (a + 1));
			star.color = a < currentStage ? GameColors.starActive : (a < maxStage ? GameColors.starPassive : GameColors.starInvisible);
		}
	}
}
