/*
 * Shows won cards face down, adds each to the inventory as it is built, and turns them over one by
 * one or all in sequence. ShowPrizes clears old cards and builds new ones through CreateCard,
 * whose back button starts the turn coroutine. Each finished turn checks whether every back button
 * has been disabled, and then swaps the open-all button for the close button. The card-open and
 * case-open tutorial steps follow this path, ending at the close button and then the top menu back
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class PrizeManager : MonoBehaviour
{
    public GameObject container;

    public GameObject cardsContainer;
    public GameObject cardPrefab;

    public GameObject closeButton;
    public GameObject openAllButton;

    public bool isOpen {
        get { return container.activeSelf; }
    }

    public void ShowPrizes(Card[] cards) {
        container.SetActive(true);
        closeButton.SetActive(false);
        openAllButton.SetActive(true);

        ClearCards();

        // Holds the last created card's back button. The tutorial points at it only when exactly
        // one card was won, so an empty array never passes null to the display call.
        Button cardButtonComponent = null;

        foreach(Card card in cards) {
            cardButtonComponent = CreateCard(card);
        }

        if (cards.Length == 1 && TutorialController.ShouldDisplayTutorial(TutorialGroup.CASEOPEN)) {
            TutorialController.display(TutorialTypes.CARDOPEN, cardButtonComponent, 100, true);
             
        }
    }

    public void ShowPrizes(Card card) {
        container.SetActive(true);
        closeButton.SetActive(false);
        openAllButton.SetActive(true);

        ClearCards();

        Button cardButtonComponent = CreateCard(card);
        

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CARDOPEN)) { 
            TutorialController.display(TutorialTypes.CARDOPEN, cardButtonComponent, 100, true);           
        }
    }

    private Button CreateCard(Card card) {
        GameObject cardObject = Instantiate(cardPrefab);
        cardObject.transform.SetParent(cardsContainer.transform);
        // SetParent keeps the world transform, so scale and depth are reset to fit the container's
        // local space.
        cardObject.transform.localScale = Vector3.one;
        cardObject.transform.localPosition = new Vector3(cardObject.transform.localPosition.x, cardObject.transform.localPosition.y, 0f);

        InventoryItemType type = InventoryController.GetCardTag(card.type);

        if (type == InventoryItemType.DRAW) {
            // The colour tables are indexed by (int)carGroup, so each table needs an entry for
            // every group value.
            GetChild.Image(cardObject).color = GameColors.drawCardBgColors[(int)card.carGroup];
            GetChild.Text(cardObject, "Name").text = LocalizationManager.GetTranslation("draw");
        }
        else if (type == InventoryItemType.UPGRADE) {
            GetChild.Image(cardObject).color = GameColors.upgradeCardBgColors[(int)card.carGroup];
            GetChild.Text(cardObject, "Name").text = LocalizationManager.GetTranslation("upgrade_" + card.type.ToString().ToLower());
        }
        else if (type == InventoryItemType.CUSTOMIZATION) {
            GetChild.Image(cardObject).color = GameColors.customizationCardBgColors[(int)card.carGroup];
            GetChild.Text(cardObject, "Name").text = LocalizationManager.GetTranslation("customize_" + card.type.ToString().ToLower());
        }
        
        GetChild.Text(cardObject, "Type").text = LocalizationManager.GetTranslation("card_" + type.ToString().ToLower());

        GetChild.Image(cardObject, "Icon").sprite = InventoryController.instance.cardIcons[(int)card.type];
        GetChild.Image(cardObject, "Icon").SetNativeSize();
        GetChild.Image(cardObject, "Class").sprite = AllCarsController.instance.classIcons[(int)card.carGroup];

        GetChild.Object(cardObject, "Back").SetActive(true);

        // The count badge appears only for stacks: a count of 3 shows X3, and a single card hides
        // the badge.
        if(card.count > 1) {
            GetChild.Text(cardObject, "Count", "value").text = "X" + card.count;
        } else {
            GetChild.Object(cardObject, "Count").SetActive(false);
        }

        InventoryController.SetCardStageStars(GetChild.Object(cardObject, "Stars"), card.stage, card.stage);
        cardObject.name = type.ToString();

        Button cardButtonComponent = GetChild.Button(cardObject, "Back");

        cardButtonComponent.onClick.AddListener(delegate {
            StartCardTurnAnimation(cardObject);
        });

        // The card enters the inventory as soon as it is built, before the player turns it, so the
        // prize is granted whether or not it is ever turned.
        InventoryController.AddCard(card);

        if(InventoryManager.instance != null) {
            InventoryManager.instance.RefreshInventories();
        }
        return cardButtonComponent;
    }

    private void ClearCards() {
        foreach(Transform card in cardsContainer.transform) {
            Destroy(card.gameObject);
        }
    }

    public void StartCardTurnAnimation(GameObject card) {
        // Disabling the back button marks the card as opened right away. The completion check and
        // OpenAllCards both read this flag, and it stops a second tap from starting another turn.
        GetChild.Button(card, "Back").interactable = false;
        StartCoroutine(CardTurnAnimation(card));
    }

    /// <summary>
    /// Turns the card in two 0.2 second halves around the Y axis: from 0 to 90 degrees, then back
    /// to 0 after the back face is hidden.
    /// </summary>
    private IEnumerator CardTurnAnimation(GameObject card) {
        
        Quaternion startRotation = Quaternion.Euler(0, 0, 0);
        Quaternion endRotation = Quaternion.Euler(0, 90, 0);

        RectTransform cardRT = card.GetComponent<RectTransform>();

        float start = Time.time;
        float duration = 0.2f;
        float end = start + duration;

        while (Time.time < end){
            // Progress is elapsed time over duration. For example, 0.1 seconds in gives 0.5, which
            // is 45 degrees in the first half.
            cardRT.localRotation = Quaternion.Lerp(startRotation, endRotation, (Time.time - start) / duration);
            yield return new WaitForEndOfFrame();
        }

        // The loop exits before progress reaches 1, so the end rotation is set exactly here.
        cardRT.localRotation = endRotation;

        startRotation = Quaternion.Euler(0, 90, 0);
        endRotation = Quaternion.Euler(0, 0, 0);

        start = Time.time;
        end = start + duration;

        // The back is hidden while the card is edge-on at 90 degrees, so the face appears without
        // a visible swap.
        GetChild.Object(card, "Back").SetActive(false);

        while (Time.time < end) {
            cardRT.localRotation = Quaternion.Lerp(startRotation, endRotation, (Time.time - start) / duration);
            yield return new WaitForEndOfFrame();
        }

        cardRT.localRotation = endRotation;

        bool isAllOpened = true;

        // A card counts as opened once its turn has started, because the flag is cleared at the
        // start of the animation, not at its end.
        foreach (Transform cardTransform in cardsContainer.transform)
        {
            if (GetChild.Button(cardTransform.gameObject, "Back").interactable) {
                isAllOpened = false;
            }
        }

        if (isAllOpened) {
            closeButton.SetActive(true);
            openAllButton.SetActive(false);

            if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CARDOPEN)) {
                TutorialController.display(TutorialTypes.CARDCLOSE, GetChild.Button(closeButton), 60, true);
                TutorialController.CompletedTutorial(TutorialGroup.CARDOPEN);

            }
            else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CASEOPEN)) {
                TutorialController.display(TutorialTypes.CARDCLOSE, GetChild.Button(closeButton), 60, true);
                TutorialController.CompletedTutorial(TutorialGroup.CARDOPEN);
            }
        }
    }

    public void OpenAllCards() {
        StartCoroutine(OpenAllCardsAnimation());
    }

    private IEnumerator OpenAllCardsAnimation() {
        openAllButton.SetActive(false);

        foreach (Transform card in cardsContainer.transform) {
            if(GetChild.Button(card.gameObject, "Back").interactable) {
                StartCardTurnAnimation(card.gameObject);
                // Cards start 0.3 seconds apart and each turn lasts 0.4 seconds. Cards already
                // turned by a tap are skipped without a wait.
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    public void CloseButtonOnClick() {
        container.SetActive(false);

        // When the prize screen closes during the case-opening tutorial, the guide moves to the
        // top menu back button and that tutorial is marked done.
        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CASEOPEN)) {
            TutorialController.display(TutorialTypes.BACK, GetChild.Button(TopMenuController.instance.backButtonGO), 60, true);
            TutorialController.CompletedTutorial(TutorialGroup.CASEOPEN);
        }
    }
}
