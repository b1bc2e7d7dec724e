/*
 * The case-opening screen. display(Case) lays a strip of face-down pieces under the pointer; the spin
 * button then rolls the case's cards from its CaseContent one by one, runs the strip until the rolled
 * piece stops under the pointer and lets the piece reveal itself. When every card is revealed the case
 * leaves the inventory and the cards go to the prize screen, which adds them to the inventory.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CaseController : MonoBehaviour
{
	public static CaseController instance;
	// The screen holds a case (spun or not); isBusy is true while the strip runs or a piece reveals.
	public static bool isSpinning;
	public static CasePiece activePiece;
	public bool isBusy;

	public GameObject container;
	public Transform currentPieces;
	public GameObject fadeBG;
	public GameObject casePiecePrefab;
	public Button spinButton;
	public PrizeManager prizeManager;
	public CaseContent[] caseContents;
	public CasePieceData[] pieceTypes;
	public float pieceWidth = 220f;
	public int stripLength = 30;
	public float spinTime = 4f;

	public Sprite carUnknownSprite;
	public Sprite cardBlueprintSprite, cardSpeedSprite, cardAccelerationSprite, cardHandlingSprite, cardBrakeSprite, cardNitroSprite;
	public Sprite iconBlueprintSprite, iconSpeedSprite, iconAccelerationSprite, iconHandlingSprite, iconBrakeSprite, iconNitroSprite;
	public Sprite groupScooterSprite, groupEnduroSprite, groupCruiserSprite, groupCitySprite, groupSportSprite;
	public Sprite iconStar, iconStarNull;

	private Case currentCase;

	void Awake()
	{
		instance = this;
	}

	public static void fadeOutBG(bool fadeOut)
	{
		instance.fadeBG.SetActive(!fadeOut);
	}

	public void display(Case newCase)
	{
		currentCase = newCase;
		isSpinning = true;
		activePiece = null;
		container.SetActive(true);
		fadeOutBG(true);
		spinButton.gameObject.SetActive(true);
		buildStrip(null);
		if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CASEOPEN))
			TutorialController.display(TutorialTypes.CASEOPEN, spinButton, 100, true);
	}

	public void buttonSpinClicked()
	{
		if (isBusy) return;
		MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
		StartCoroutine(spin());
	}

	public void buttonBackClicked()
	{
		if (isBusy) return;
		container.SetActive(false);
		isSpinning = false;
	}

	IEnumerator spin()
	{
		isBusy = true;
		spinButton.gameObject.SetActive(false);
		CaseContent content = caseContents.First(c => c.type == currentCase.type);
		Card[] cards = new Card[content.cardCount];
		for (int i = 0; i < cards.Length; i++)
		{
			CasePieceData won = roll(content);
			cards[i] = new Card { type = won.type, stage = won.cardData.level, carGroup = won.cardData.carGroup, count = won.cardData.amount };
			CasePiece winner = buildStrip(won);
			Go.to(currentPieces, spinTime, new GoTweenConfig().localPosition(new Vector3(-winner.transform.localPosition.x, 0f, 0f), false).setEaseType(GoEaseType.CircOut));
			yield return new WaitForSeconds(spinTime);
			activePiece = winner;
			fadeOutBG(false);
			winner.scaleAndDisplay();
			// The piece grows, turns, shows its card for 3 s and goes back: 7 s in all.
			yield return new WaitForSeconds(7.5f);
		}
		InventoryController.RemoveCase(currentCase);
		isBusy = false;
		buttonBackClicked();
		prizeManager.ShowPrizes(cards);
	}

	// A fresh strip at rest; the piece three from the end carries the won card (or a random face when none).
	CasePiece buildStrip(CasePieceData won)
	{
		Utilities.ClearChilds(currentPieces.gameObject);
		currentPieces.localPosition = Vector3.zero;
		CasePiece winner = null;
		for (int i = 0; i < stripLength; i++)
		{
			CasePiece piece = Utilities.AddChild(currentPieces.gameObject, casePiecePrefab).GetComponent<CasePiece>();
			piece.data = i == stripLength - 3 && won != null ? won : pick(pieceTypes);
			piece.transform.localPosition = new Vector3(i * pieceWidth, 0f, 0f);
			piece.prepare();
			if (i == stripLength - 3) winner = piece;
		}
		return winner;
	}

	// One card of the case: its kind (draw, upgrade or customization) by the case's percentages, its type by
	// the pieces' chances, and a group and stage of a car from the case's groups for that kind.
	CasePieceData roll(CaseContent content)
	{
		int draw = content.drawCardsPercent, upgrade = content.upgradeCardsPercent;
		int r = Random.Range(0, draw + upgrade + content.customizationCardsPercent);
		InventoryItemType tag = r < draw ? InventoryItemType.DRAW : r < draw + upgrade ? InventoryItemType.UPGRADE : InventoryItemType.CUSTOMIZATION;
		CarGroups[] groups = tag == InventoryItemType.DRAW ? content.drawCardsGroups : tag == InventoryItemType.UPGRADE ? content.upgradeCardsGroups : content.customizationCardsGroups;
		CasePieceData kind = pick(pieceTypes.Where(p => InventoryController.GetCardTag(p.type) == tag).ToArray());
		CarData[] cars = AllCarsController.instance.cars.Where(c => groups.Contains(c.group)).ToArray();
		CarData car = cars[Random.Range(0, cars.Length)];
		int stage = Random.Range(car.baseStage, car.maxStage + 1);
		return new CasePieceData { type = kind.type, frequency = kind.frequency, chance = kind.chance,
			cardData = new CaseCardData { type = kind.type, level = stage, star = stage, amount = 1, carGroup = car.group, carModel = car.model } };
	}

	static CasePieceData pick(CasePieceData[] kinds)
	{
		int r = Random.Range(0, kinds.Sum(p => p.chance));
		return kinds.First(p => (r -= p.chance) < 0);
	}
}
