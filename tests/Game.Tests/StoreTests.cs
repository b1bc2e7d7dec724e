/*
 * Drives the store, its free offers, the VIP panel, case opening, the starter pack and pushed free
 * cars through scripted Play commands, then checks UI texts, active states and saved values. Each
 * test holds a Play session in a using block so it is disposed when the test ends. The expected
 * strings join the answers to the queries given to Lines with "|", in the order the queries are
 * asked. The restart test also runs the Server helper for its whole length and hands the saved
 * prefs string from one Play session to the next to stand for a restart.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void StoreShowsThePacksWithTheirPricesAndRealMoneyPaymentStaysNotReady()
	{
		using (var play = Play.Menu())
		{
			play.Run("tap MenuController.DisplayScreen STORE true Gold", "wait 0.1");
			// The coin count is formatted with "N0", so the expected group separator follows the
			// culture the tests run in. The last query shows the tickets panel hidden while the
			// coins tab is open.
			Assert.Equal(55000.ToString("N0") + "|$4.99|+50|inactive", play.Lines("text Canvas/Store/container/coins/pack2/coins",
				"text Canvas/Store/container/coins/pack2/price", "text Canvas/Store/container/coins/pack2/vip", "active Canvas/Store/container/tickets"));
			play.Run("click Canvas/Store/container/coins/pack2/buy", "wait 0.1");
			// A real-money purchase only shows the not-ready popup, and the coin balance stays 0.
			Assert.Equal("Payment is not ready. Please try again later.|0", play.Lines("text Canvas/Popup/container/message", "show DataController.instance.coins"));
			// Switching the toggle to tickets hides the coins container, which the next assertion
			// checks.
			play.Run("click Canvas/Popup/container/close", "toggle Canvas/Store/container/ticketsToggle on");
			Assert.Equal("inactive|55|$4.99|10% OFF", play.Lines("active Canvas/Store/container/coins", "text Canvas/Store/container/tickets/pack2/tickets",
				"text Canvas/Store/container/tickets/pack2/price", "text Canvas/Store/container/tickets/pack2/discount"));
			play.Run("click Canvas/Store/container/tickets/pack2/buy", "wait 0.1");
			Assert.Equal("Payment is not ready. Please try again later.|0", play.Lines("text Canvas/Popup/container/message", "show DataController.instance.tickets"));
		}
	}

	[Fact]
	public void ClosingTheStoreOffersFreeCoinsUntilThePlayerSaysNo()
	{
		using (var play = Play.Menu())
		{
			play.Run("tap StoreController.display Gold", "click Canvas/Store/container/close", "wait 0.1");
			// The first close of the store opens the Free Coins popup while the store container
			// stays active behind it.
			Assert.Equal("Free Coins|active", play.Lines("text Canvas/Popup/container/title", "active Canvas/Store/container"));
			// After button0 on that popup, reopening and closing the store shows no popup, and the
			// store container closes.
			play.Run("click Canvas/Popup/container/button0", "tap StoreController.display Gold", "click Canvas/Store/container/close", "wait 0.1");
			Assert.Equal("inactive|inactive", play.Lines("active Canvas/Popup/container", "active Canvas/Store/container"));
		}
	}

	[Fact]
	public void FreeOffersAreListedFromTheSyncedDataAndPayTheirCoinsOnce()
	{
		using (var play = Play.Menu())
		{
			// Each type the server's settings may send: FBLIKE, SIGNIN, RATE, APP, MAIL, TWITTER.
			ApplicationController.instance.syncedData.freeOffers = JsonConvert.DeserializeObject<List<FreeOfferData>>(
				"[{offerType:0,coins:100},{offerType:1,coins:100},{offerType:2,coins:100},{offerType:3,coins:100,appName:'Example App',appPackage:'com.example.app'},{offerType:4,coins:100},{offerType:6,coins:100}]");
			// The app resumed before the store was ever opened.
			Assert.Equal("5", play.Lines("tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false", "wait 0.1", "show StoreController.freeOffersContainer.childCount"));
			play.Run("tap MenuController.DisplayScreen STORE true Packages", "wait 0.1");
			// Five of the six offers set above are listed, with the one titled "Like us on
			// Facebook" first.
			Assert.Equal("active|inactive|5|Like us on Facebook", play.Lines("active Canvas/Store/container/free", "active Canvas/Store/container/free/noOffers",
				"show StoreController.freeOffersContainer.childCount", "text Canvas/Store/container/free/offers/FreeOffer(Clone)/title"));
			// The click must log an OpenURL. The pause of 6 seconds and the resume that follow
			// stand for the player coming back, which completes the offer.
			Assert.Contains("OpenURL fb://page/1393733054048896", play.Run("click Canvas/Store/container/free/offers/FreeOffer(Clone)/button", "tap StoreController.OnApplicationPause true",
				"wait 6", "tap StoreController.OnApplicationPause false", "wait 0.1"));
			// The reward is a "Thank you!" popup and 100 coins. The completed offer leaves the
			// list, so 4 remain and "Sign in" moves to the front.
			Assert.Equal("Thank you!|100|4|Sign in", play.Lines("text Canvas/Popup/container/title", "show DataController.instance.coins",
				"show StoreController.freeOffersContainer.childCount", "text Canvas/Store/container/free/offers/FreeOffer(Clone)/title"));
			// A second pause and resume must not pay again: the coins stay at 100.
			play.Run("tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false");
			Assert.Equal("100", play.Lines("show DataController.instance.coins"));
		}
	}

	[Fact]
	public void AFreeOfferFromTheServerStaysCompletedAndUnpaidAfterRestarts()
	{
		using (new Server())
		{
			string prefs;
			using (var play = Play.Menu())
			{
				// Taken from the first session so that each later Play.Menu(prefs) starts where
				// this one saved.
				prefs = play.prefs;
				play.Run("tap MenuController.DisplayScreen STORE true Packages", "wait 0.1");
				StoreController.instance.getOfferWithType(FreeOfferType.FBLIKE).button.onClick.Invoke();
				play.Run("tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false", "wait 1");
				Assert.Equal(100, DataController.instance.coins);
			}
			// prefs is not reassigned inside the loop, so both restarts begin from the state the
			// first session saved.
			for (int start = 0; start < 2; start++)
				using (var play = Play.Menu(prefs))
				{
					play.Run("tap MenuController.DisplayScreen STORE true Packages", "wait 0.1", "tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false", "wait 0.1");
					// The coins are still 100 because the offer was paid only once. With the offer
					// gone, 4 are listed and getOfferWithType returns null for it.
					Assert.Equal("100|4", play.Lines("show DataController.instance.coins", "show StoreController.freeOffersContainer.childCount"));
					Assert.Null(StoreController.instance.getOfferWithType(FreeOfferType.FBLIKE));
				}
		}
	}

	[Fact]
	public void VipPanelShowsPointsLevelAndProgress()
	{
		using (var play = Play.Menu())
		{
			// The points are set before the store is displayed so the panel reads 300.
			ObscuredPrefs.SetInt("vipPoint", 300);
			play.Run("tap StoreController.display BlackMarket");
			// 300 points pass the level-2 threshold of 250, so the selected marker is active at x
			// 100. Opening the coins tab shows the 10% VIP comment.
			Assert.Equal("active|300|250|active|100|As a VIP you gain 10% more coins.", play.Lines("active Canvas/Store/container/vip", "text Canvas/Store/container/vip/points",
				"text Canvas/Store/container/vip/level2/points", "active Canvas/Store/container/vip/selected", "show StoreController.vipSelected.anchoredPosition.x",
				"toggle Canvas/Store/container/coinsToggle on", "text Canvas/Store/container/comment"));
			Assert.Equal(GameColors.vipBgColor, StoreController.instance.vipLevel2Bg.color);
			// The bar width is compared to 3 decimal places.
			Assert.Equal(15f, StoreController.instance.vipBarFg.sizeDelta.x, 3);
		}
	}

	[Fact]
	public void CaseOpensWithItsPiecesAndItsCardsGoToTheInventoryAndThePrizeScreen()
	{
		using (var play = Play.Menu())
		{
			// The case is added straight to the inventory, so the inventory screen lists it.
			InventoryController.AddCase(new Case { type = CaseTypes.SILVER });
			play.Run("tap MenuController.DisplayScreen INVENTORY true Cases", "wait 0.1");
			Assert.Equal("Silver Case", play.Lines("text Canvas/screens/INVENTORY/cases/CaseItem(Clone)/Name"));
			play.Run("click Canvas/screens/INVENTORY/cases/CaseItem(Clone)");
			// Before the spin, the case shows 30 pieces and no piece is active.
			Assert.Equal("30|null", play.Lines("show CaseController.instance.currentPieces.childCount", "show CaseController.activePiece"));
			play.Run("click Canvas/Case/container/spin", "wait 8");
			Assert.Equal("True", play.Lines("show CaseController.activePiece.groupLabel.enabled"));
			play.Run("wait 16");
			// Once the case finishes, its screen closes and it leaves both the case list ("[]")
			// and the inventory's case container. Two prize cards are shown, and the close button
			// stays hidden until they are turned.
			Assert.Equal("inactive|2|[]|0|inactive", play.Lines("active Canvas/Case/container", "show PrizeManager.cardsContainer.transform.childCount",
				"show InventoryController.cases", "show InventoryManager.casesContainer.transform.childCount", "active Canvas/Prizes/container/close"));
			int cards = 0;
			// Substring(1) drops the first character of each count text before parsing. The counts
			// summed over all inventory items must match the two prize cards.
			foreach (Transform item in InventoryManager.instance.cardsContainer.transform) cards += int.Parse(GetChild.Text(item.gameObject, "Count", "value").text.Substring(1));
			Assert.Equal(2, cards);
			GameObject first = Object.FindObjectOfType<PrizeManager>().cardsContainer.transform.GetChild(0).gameObject;
			GetChild.Button(first, "Back").onClick.Invoke();
			// Turning one card by its Back button keeps close hidden and shows openAll. openAll
			// turns the rest and brings close back.
			Assert.Equal("inactive|active", play.Lines("wait 0.5", "active Canvas/Prizes/container/close", "active Canvas/Prizes/container/openAll"));
			play.Run("click Canvas/Prizes/container/openAll", "wait 1");
			Assert.Equal("active|inactive", play.Lines("active Canvas/Prizes/container/close", "active Canvas/Prizes/container/openAll"));
			Assert.Equal("inactive", play.Lines("click Canvas/Prizes/container/close", "active Canvas/Prizes/container"));
		}
	}

	[Fact]
	public void StarterPackShowsWhileItsTimeRunsWithItsDiscount()
	{
		using (var play = Play.Menu())
		{
			// A duration of 86400 seconds is 24 hours. That gives "24:00:00" as the time left, or
			// "23:59:59" if a second passes before it is read.
			ApplicationController.instance.syncedData.starterPack = new StarterPackData { duration = 86400, coins = 5000, tickets = 10, price = "$1.99", oldPrice = "$4.99" };
			play.Run("click Canvas/StarterPack/icon", "wait 0.1");
			string left = play.Lines("text Canvas/StarterPack/container/timeLeft");
			Assert.True(left == "24:00:00" || left == "23:59:59", left);
			Assert.Equal("active|50% OFF|" + string.Format("{0} Coins", 5000.ToString("N0")) + "|10 Tickets|$1.99|$4.99", play.Lines("active Canvas/StarterPack/container",
				"text Canvas/StarterPack/container/ribbon", "text Canvas/StarterPack/container/coins", "text Canvas/StarterPack/container/tickets",
				"text Canvas/StarterPack/container/price", "text Canvas/StarterPack/container/oldPrice"));
			play.Run("click Canvas/StarterPack/container/close");
			// Moving the install time back by the full duration makes the pack expire. The icon
			// then opens nothing, and the controller is disabled.
			ObscuredPrefs.SetInt("installTimeStamp", Utilities.currentTimeStamp - 86400);
			play.Run("click Canvas/StarterPack/icon", "wait 0.1");
			Assert.Equal("inactive|False", play.Lines("active Canvas/StarterPack/container", "show StarterPackController.instance.enabled"));
		}
	}

	[Fact]
	public void CarFromAPushIsFreeUntilItsTimeAndAnOwnedCarStaysOwned()
	{
		using (var play = Play.Menu())
		{
			play.Run("push {'freeCar':'hyper','freeDuration':7200}", "wait 0.1");
			// A freeDuration of 7200 seconds is shown as 2 hours.
			Assert.Equal("Hyper is yours to drive for free for 2 hours!", play.Lines("text Canvas/Popup/container/message"));
			// hatch is already owned (see the end of the test), so this push saves no freeUntil
			// value for it.
			play.Run("push {'freeCar':'hatch','freeDuration':7200}");
			Assert.Equal(0, ObscuredPrefs.GetInt("freeUntil_hatch"));
			// The range lets up to 10 seconds pass between the push and this check.
			Assert.InRange(ObscuredPrefs.GetInt("freeUntil_hyper") - Utilities.currentTimeStamp, 7190, 7200);
			Assert.NotNull(AllCarsController.GetMyCarWithId("hyper"));
			// Setting the expiry one second in the past and reloading the cars removes hyper,
			// while the owned hatch stays.
			ObscuredPrefs.SetInt("freeUntil_hyper", Utilities.currentTimeStamp - 1);
			play.Run("tap AllCarsController.LoadMyCars");
			Assert.Null(AllCarsController.GetMyCarWithId("hyper"));
			Assert.NotNull(AllCarsController.GetMyCarWithId("hatch"));
		}
	}
}
