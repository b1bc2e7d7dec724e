// The store's part of the menu scene: the store with its tabs, packs, free offers and VIP panel, the case
// screen with the prize cards, the inventory screen and the starter pack popup.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the store, prize, case, inventory and starter pack objects; Prizes is made before
	/// Case because the case controller is handed the PrizeManager kept in the local prizes.
	/// </summary>
	static partial void Store(Transform canvas, Transform screens)
	{
		Add<StoreController>("Store", canvas, store =>
		{
			// The container starts inactive; the close lambda calls hide on the store.
			Transform c = (store.container = Object("container", store.transform, true, false)).transform;
			Button("close", c, () => store.hide());
			store.coinsTabGO = Object("coins", c, true);
			store.freeTabGO = Object("free", c, true);
			store.ticketsTabGO = Object("tickets", c, true);
			store.vipTabGO = Object("vip", c, true);
			// The no-offers notice and the offers holder are children of the free tab, so they
			// show and hide with it.
			store.noOffersLeftGO = Object("noOffers", store.freeTabGO.transform, true);
			store.freeOffersContainer = Object("offers", store.freeTabGO.transform, true).transform;
			store.freeOfferPrefab = Resources.Load<GameObject>("Views/FreeOffer");
			// The four tab toggles, one on at a time in their toggle group.
			Group(c.gameObject.AddComponent<ToggleGroup>(), store.coinsToggle = Tab("coinsToggle", c, store.tabCoinsClicked), store.freeToggle = Tab("freeToggle", c, store.tabFreeClicked),
				store.ticketsToggle = Tab("ticketsToggle", c, store.tabTicketsClicked), store.vipToggle = Tab("vipToggle", c, store.tabVipClicked));
			// The pack objects follow the loaded data: one object per entry, named pack1, pack2
			// and so on from the one-based index.
			StoreData packs = Data<StoreData>("Data/Store");
			store.coinPacks = packs.goldPacks.Select((p, i) =>
			{
				GameObject go = Object("pack" + (i + 1), store.coinsTabGO.transform, true);
				// The buy handler gets the pack's own object, which is also the container stored
				// in its CoinPack, so the two can be matched.
				Button("buy", go.transform, () => store.buttonCoinPackClicked(go));
				return new CoinPack { sku = p.sku, container = go, coinsLabel = UI<Text>("coins", go.transform), priceLabel = UI<Text>("price", go.transform), vipPointLabel = UI<Text>("vip", go.transform) };
			}).ToArray();
			store.ticketPacks = packs.ticketPacks.Select((p, i) =>
			{
				GameObject go = Object("pack" + (i + 1), store.ticketsTabGO.transform, true);
				Button("buy", go.transform, () => store.buttonTicketPackClicked(go));
				// Ticket packs take their sku from the entry's id, while coin packs use its sku
				// field; a ticket pack also gets a discount label.
				return new TicketPack { sku = p.id, container = go, ticketsLabel = UI<Text>("tickets", go.transform), priceLabel = UI<Text>("price", go.transform),
					vipPointLabel = UI<Text>("vip", go.transform), discountLabel = UI<Text>("discount", go.transform) };
			}).ToArray();
			Button("premiumCase", store.ticketsTabGO.transform, store.buyPremiumCase);
			// The VIP panel: the five levels side by side on the bar.
			Transform v = store.vipTabGO.transform;
			store.vipPoint = UI<Text>("points", v);
			// The VIP comment is parented to the container, not to the VIP tab, so hiding vipTabGO
			// does not hide it.
			store.vipComment = UI<Text>("comment", c);
			store.vipBarBg = UI<RectTransform>("barBg", v);
			store.vipBarFg = UI<RectTransform>("barFg", v);
			store.vipBarTick = UI<RectTransform>("tick", v);
			store.vipSelected = UI<RectTransform>("selected", v);
			// The five level images, level1 to level5, are placed 100 apart at x 0, 100, 200, 300
			// and 400.
			Image[] bgs = Enumerable.Range(1, 5).Select(i => UI<Image>("level" + i, v)).ToArray();
			for (int i = 0; i < 5; i++) bgs[i].rectTransform.anchoredPosition = new Vector2(i * 100, 0);
			// Each level image gets its own points Text as a child, and both sets are matched to
			// the level fields by index below.
			Text[] points = bgs.Select(bg => UI<Text>("points", bg.transform)).ToArray();
			(store.vipLevel1Bg, store.vipLevel2Bg, store.vipLevel3Bg, store.vipLevel4Bg, store.vipLevel5Bg) = (bgs[0], bgs[1], bgs[2], bgs[3], bgs[4]);
			(store.vipLevel1Point, store.vipLevel2Point, store.vipLevel3Point, store.vipLevel4Point, store.vipLevel5Point) = (points[0], points[1], points[2], points[3], points[4]);
		});

		PrizeManager prizes = Add<PrizeManager>("Prizes", canvas, pm =>
		{
			// The container starts inactive; the open-all and close buttons are stored as their
			// game objects.
			Transform c = (pm.container = Object("container", pm.transform, true, false)).transform;
			pm.cardsContainer = Object("cards", c, true);
			pm.cardPrefab = Resources.Load<GameObject>("Views/PrizeCard");
			pm.openAllButton = Button("openAll", c, pm.OpenAllCards).gameObject;
			pm.closeButton = Button("close", c, pm.CloseButtonOnClick).gameObject;
		});
		Add<CaseController>("Case", canvas, cc =>
		{
			Transform c = (cc.container = Object("container", cc.transform, true, false)).transform;
			cc.fadeBG = Object("fade", c, true);
			cc.currentPieces = Object("pieces", c, true).transform;
			cc.spinButton = Button("spin", c, cc.buttonSpinClicked);
			Button("back", c, cc.buttonBackClicked);
			cc.casePiecePrefab = Resources.Load<GameObject>("Views/CasePiece");
			cc.prizeManager = prizes;
			cc.caseContents = Data<CaseContent[]>("Data/CaseContents");
			cc.pieceTypes = Data<CasePieceData[]>("Data/CasePieces");
			// One loaded sprite serves every card, icon, group and star field of the case
			// controller.
			Sprite blank = Resources.Load<Sprite>("Cards/DRAW");
			cc.carUnknownSprite = cc.cardBlueprintSprite = cc.cardSpeedSprite = cc.cardAccelerationSprite = cc.cardHandlingSprite = cc.cardBrakeSprite = cc.cardNitroSprite = blank;
			cc.iconBlueprintSprite = cc.iconSpeedSprite = cc.iconAccelerationSprite = cc.iconHandlingSprite = cc.iconBrakeSprite = cc.iconNitroSprite = blank;
			cc.groupScooterSprite = cc.groupEnduroSprite = cc.groupCruiserSprite = cc.groupCitySprite = cc.groupSportSprite = cc.iconStar = cc.iconStarNull = blank;
		});

		// The inventory screen is built inactive through the last argument, and its cards use the
		// same PrizeCard prefab as the prize screen.
		Add<InventoryManager>("INVENTORY", screens, inventory =>
		{
			inventory.casesContainer = Object("cases", inventory.transform, true);
			inventory.caseItemPrefab = Resources.Load<GameObject>("Views/CaseItem");
			inventory.cardsContainer = Object("cards", inventory.transform, true);
			inventory.cardItemPrefab = Resources.Load<GameObject>("Views/PrizeCard");
		}, false);

		// The starter pack popup, and its icon with the time left, whose tap opens the popup.
		Add<StarterPackController>("StarterPack", canvas, pack =>
		{
			Transform c = (pack.container = Object("container", pack.transform, true, false)).transform;
			pack.carImage = UI<RawImage>("car", c);
			pack.coinLabel = UI<Text>("coins", c);
			pack.ticketLabel = UI<Text>("tickets", c);
			pack.oldPriceLabel = UI<Text>("oldPrice", c);
			pack.priceLabel = UI<Text>("price", c);
			pack.timeLeftLabel = UI<Text>("timeLeft", c);
			pack.ribbonLabel = UI<Text>("ribbon", c);
			// An Animator is added to the pack's object with no controller set here.
			pack.popupAnimation = pack.gameObject.AddComponent<Animator>();
			Button("close", c, pack.buttonCloseClicked);
			Button("buy", c, pack.buttonBuyClicked);
			// The icon button hangs on the pack object, not on the container, so it stays visible
			// while the popup is hidden.
			pack.iconTimeLeftLabel = UI<Text>("label", Button("icon", pack.transform, StarterPackController.display).transform);
		});
	}

	/// <summary>
	/// Makes a toggle with a label Text child; clicked receives the toggle's new on or off state.
	/// </summary>
	static Toggle Tab(string name, Transform parent, UnityEngine.Events.UnityAction<bool> clicked)
	{
		Toggle toggle = UI<Toggle>(name, parent);
		UI<Text>("label", toggle.transform);
		toggle.onValueChanged.AddListener(clicked);
		return toggle;
	}
}
