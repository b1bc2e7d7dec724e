/*
 * The inventory screen: the owned cases, each opening the case screen on a tap, and a stack for every
 * type, group and stage of owned cards. RefreshInventories rebuilds both lists; it runs when the screen
 * is shown and when cards come in.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class InventoryManager : MonoBehaviour
{
	public static InventoryManager instance;

	public GameObject casesContainer;
	public GameObject caseItemPrefab;
	public GameObject cardsContainer;
	public GameObject cardItemPrefab;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		RefreshInventories();
		// Object.Destroy in ClearChilds waits for the end of the frame, so the old items are still
		// children here. The new items come after them, so the last child is the button of the
		// last owned case.
		if (InventoryController.cases.Count > 0 && TutorialController.ShouldDisplayTutorial(TutorialGroup.CASEOPEN))
			TutorialController.display(TutorialTypes.CASEOPEN, GetChild.Button(casesContainer.transform.GetChild(casesContainer.transform.childCount - 1).gameObject), 100, true);
	}

	public void RefreshInventories()
	{
		Utilities.ClearChilds(casesContainer);
		foreach (Case owned in InventoryController.cases)
		{
			GameObject item = Utilities.AddChild(casesContainer, caseItemPrefab);
			GetChild.Text(item, "Name").text = LocalizationManager.GetTranslation("case_" + owned.type.ToString().ToLower());
			// The lambda captures this iteration's owned case, so each button opens the case it is
			// labelled with.
			GetChild.Button(item).onClick.AddListener(() => CaseController.instance.display(owned));
		}
		Utilities.ClearChilds(cardsContainer);
		// Stages are checked from 0 up to the highest maxStage of any car. Enumerable.Max throws
		// if the cars list is empty.
		int maxStage = AllCarsController.instance.cars.Max(c => c.maxStage);
		foreach (CardTypes type in Enum.GetValues(typeof(CardTypes)))
			foreach (CarGroups group in Enum.GetValues(typeof(CarGroups)))
				for (int stage = 0; stage <= maxStage; stage++)
				{
					int count = InventoryController.GetCards(type, group, stage);
					// A card type, group and stage with nothing owned gets no stack.
					if (count == 0) continue;
					GameObject item = Utilities.AddChild(cardsContainer, cardItemPrefab);
					InventoryItemType tag = InventoryController.GetCardTag(type);
					// A DRAW card is keyed "draw" alone. An UPGRADE card is keyed "upgrade_" plus
					// the lowercased type, and any other tag uses "customize_" plus the type. The
					// + applies to the inner choice only.
					GetChild.Text(item, "Name").text = LocalizationManager.GetTranslation(tag == InventoryItemType.DRAW ? "draw" : (tag == InventoryItemType.UPGRADE ? "upgrade_" : "customize_") + type.ToString().ToLower());
					GetChild.Text(item, "Type").text = LocalizationManager.GetTranslation("card_" + tag.ToString().ToLower());
					// Both icon arrays are indexed by the enum's integer value, so their order
					// must match CardTypes and CarGroups.
					GetChild.Image(item, "Icon").sprite = InventoryController.instance.cardIcons[(int)type];
					GetChild.Image(item, "Class").sprite = AllCarsController.instance.classIcons[(int)group];
					// A count of 3 shows as "X3".
					GetChild.Text(item, "Count", "value").text = "X" + count;
					InventoryController.SetCardStageStars(GetChild.Object(item, "Stars"), stage, stage);
				}
	}
}
