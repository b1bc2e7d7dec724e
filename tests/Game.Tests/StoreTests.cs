using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static string Lines(Play play, params string[] lines) { return play.Run(lines).Replace("\r", ""); }

	[Fact]
	public void StoreShowsThePacksWithTheirPricesAndRealMoneyPaymentStaysNotReady()
	{
		using (var play = new Play())
		{
			play.Run("wait 1", "tap MenuController.DisplayScreen STORE true Gold", "wait 0.1");
			Assert.Equal(55000.ToString("N0") + "\n$4.99\n+50\ninactive", Lines(play, "text Canvas/Store/container/coins/pack2/coins",
				"text Canvas/Store/container/coins/pack2/price", "text Canvas/Store/container/coins/pack2/vip", "active Canvas/Store/container/tickets"));
			play.Run("click Canvas/Store/container/coins/pack2/buy", "wait 0.1");
			Assert.Equal("Payment is not ready. Please try again later.\n0", Lines(play, "text Canvas/Popup/container/message", "show DataController.instance.coins"));
			play.Run("click Canvas/Popup/container/close", "toggle Canvas/Store/container/ticketsToggle on");
			Assert.Equal("inactive\n55\n$4.99\n10% OFF", Lines(play, "active Canvas/Store/container/coins", "text Canvas/Store/container/tickets/pack2/tickets",
				"text Canvas/Store/container/tickets/pack2/price", "text Canvas/Store/container/tickets/pack2/discount"));
			play.Run("click Canvas/Store/container/tickets/pack2/buy", "wait 0.1");
			Assert.Equal("Payment is not ready. Please try again later.\n0", Lines(play, "text Canvas/Popup/container/message", "show DataController.instance.tickets"));
		}
	}

	[Fact]
	public void ClosingTheStoreOffersFreeCoinsUntilThePlayerSaysNo()
	{
		using (var play = new Play())
		{
			play.Run("wait 1", "tap StoreController.display Gold", "click Canvas/Store/container/close", "wait 0.1");
			Assert.Equal("Free Coins\nactive", Lines(play, "text Canvas/Popup/container/title", "active Canvas/Store/container"));
			play.Run("click Canvas/Popup/container/button0", "tap StoreController.display Gold", "click Canvas/Store/container/close", "wait 0.1");
			Assert.Equal("inactive\ninactive", Lines(play, "active Canvas/Popup/container", "active Canvas/Store/container"));
		}
	}

	[Fact]
	public void FreeOffersAreListedFromTheSyncedDataAndPayTheirCoinsOnce()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			// As the server's settings send them: FBLIKE, SIGNIN, RATE, APP, MAIL, TWITTER.
			ApplicationController.instance.syncedData.freeOffers = JsonConvert.DeserializeObject<List<FreeOfferData>>(
				"[{offerType:0,coins:100},{offerType:1,coins:100},{offerType:2,coins:100},{offerType:3,coins:100,appName:'Example App',appPackage:'com.example.app'},{offerType:4,coins:100},{offerType:6,coins:100}]");
			play.Run("tap MenuController.DisplayScreen STORE true Packages", "wait 0.1");
			Assert.Equal("active\ninactive\n5\nLike us on Facebook", Lines(play, "active Canvas/Store/container/free", "active Canvas/Store/container/free/noOffers",
				"show StoreController.freeOffersContainer.childCount", "text Canvas/Store/container/free/offers/FreeOffer(Clone)/title"));
			play.Run("click Canvas/Store/container/free/offers/FreeOffer(Clone)/button", "tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false", "wait 0.1");
			Assert.Contains("fb://page/1393733054048896", Application.openedURLs);
			Assert.Equal("Thank you!\n100\n4\nSign in", Lines(play, "text Canvas/Popup/container/title", "show DataController.instance.coins",
				"show StoreController.freeOffersContainer.childCount", "text Canvas/Store/container/free/offers/FreeOffer(Clone)/title"));
			play.Run("tap StoreController.OnApplicationPause true", "wait 6", "tap StoreController.OnApplicationPause false");
			Assert.Equal("100", Lines(play, "show DataController.instance.coins"));
		}
	}

	[Fact]
	public void VipPanelShowsPointsLevelAndProgress()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			ObscuredPrefs.SetInt("vipPoint", 300);
			play.Run("tap StoreController.display BlackMarket");
			Assert.Equal("active\n300\n250\nactive\n100\nAs a VIP you gain 10% more coins.", Lines(play, "active Canvas/Store/container/vip", "text Canvas/Store/container/vip/points",
				"text Canvas/Store/container/vip/level2/points", "active Canvas/Store/container/vip/selected", "show StoreController.vipSelected.anchoredPosition.x",
				"toggle Canvas/Store/container/coinsToggle on", "text Canvas/Store/container/comment"));
			Assert.Equal(GameColors.vipBgColor, StoreController.instance.vipLevel2Bg.color);
			Assert.Equal(15f, StoreController.instance.vipBarFg.sizeDelta.x, 3);
		}
	}

	[Fact]
	public void CaseOpensWithItsPiecesAndItsCardsGoToTheInventoryAndThePrizeScreen()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			InventoryController.AddCase(new Case { type = CaseTypes.SILVER });
			play.Run("tap MenuController.DisplayScreen INVENTORY true Cases", "wait 0.1");
			Assert.Equal("Silver Case", Lines(play, "text Canvas/screens/INVENTORY/cases/CaseItem(Clone)/Name"));
			play.Run("click Canvas/screens/INVENTORY/cases/CaseItem(Clone)");
			Assert.Equal("30\nnull", Lines(play, "show CaseController.instance.currentPieces.childCount", "show CaseController.activePiece"));
			play.Run("click Canvas/Case/container/spin", "wait 8");
			Assert.Equal("True", Lines(play, "show CaseController.activePiece.groupLabel.enabled"));
			play.Run("wait 16");
			Assert.Equal("inactive\n2\n[]\n0\ninactive", Lines(play, "active Canvas/Case/container", "show PrizeManager.cardsContainer.transform.childCount",
				"show InventoryController.cases", "show InventoryManager.casesContainer.transform.childCount", "active Canvas/Prizes/container/close"));
			int cards = 0;
			foreach (Transform item in InventoryManager.instance.cardsContainer.transform) cards += int.Parse(GetChild.Text(item.gameObject, "Count", "value").text.Substring(1));
			Assert.Equal(2, cards);
			GameObject first = Object.FindObjectOfType<PrizeManager>().cardsContainer.transform.GetChild(0).gameObject;
			GetChild.Button(first, "Back").onClick.Invoke();
			Assert.Equal("inactive\nactive", Lines(play, "wait 0.5", "active Canvas/Prizes/container/close", "active Canvas/Prizes/container/openAll"));
			play.Run("click Canvas/Prizes/container/openAll", "wait 1");
			Assert.Equal("active\ninactive", Lines(play, "active Canvas/Prizes/container/close", "active Canvas/Prizes/container/openAll"));
			Assert.Equal("inactive", Lines(play, "click Canvas/Prizes/container/close", "active Canvas/Prizes/container"));
		}
	}

	[Fact]
	public void ResettingTheGameEmptiesTheCases()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			InventoryController.AddCase(new Case { type = CaseTypes.GOLD });
			DataController.instance.clearAll();
			Assert.Empty(InventoryController.cases);
		}
	}

	[Fact]
	public void StarterPackShowsWhileItsTimeRunsWithItsDiscount()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			ApplicationController.instance.syncedData.starterPack = new StarterPackData { duration = 86400, coins = 5000, tickets = 10, price = "$1.99", oldPrice = "$4.99" };
			play.Run("click Canvas/StarterPack/icon", "wait 0.1");
			string left = Lines(play, "text Canvas/StarterPack/container/timeLeft");
			Assert.True(left == "24:00:00" || left == "23:59:59", left);
			Assert.Equal("active\n50% OFF\n" + string.Format("{0} Coins", 5000.ToString("N0")) + "\n10 Tickets\n$1.99\n$4.99", Lines(play, "active Canvas/StarterPack/container",
				"text Canvas/StarterPack/container/ribbon", "text Canvas/StarterPack/container/coins", "text Canvas/StarterPack/container/tickets",
				"text Canvas/StarterPack/container/price", "text Canvas/StarterPack/container/oldPrice"));
			play.Run("click Canvas/StarterPack/container/close");
			ObscuredPrefs.SetInt("installTimeStamp", Utilities.currentTimeStamp - 86400);
			play.Run("click Canvas/StarterPack/icon", "wait 0.1");
			Assert.Equal("inactive\nFalse", Lines(play, "active Canvas/StarterPack/container", "show StarterPackController.instance.enabled"));
		}
	}

	[Fact]
	public void CarFromAPushIsFreeUntilItsTimeAndAnOwnedCarStaysOwned()
	{
		using (var play = new Play())
		{
			play.Run("wait 1", "push {'freeCar':'hyper','freeDuration':7200}", "wait 0.1");
			Assert.Equal("Hyper is yours to drive for free for 2 hours!", Lines(play, "text Canvas/Popup/container/message"));
			play.Run("push {'freeCar':'hatch','freeDuration':7200}");
			Assert.Equal(0, ObscuredPrefs.GetInt("freeUntil_hatch"));
			Assert.InRange(ObscuredPrefs.GetInt("freeUntil_hyper") - Utilities.currentTimeStamp, 7190, 7200);
			Assert.NotNull(AllCarsController.GetMyCarWithId("hyper"));
			ObscuredPrefs.SetInt("freeUntil_hyper", Utilities.currentTimeStamp - 1);
			play.Run("tap AllCarsController.LoadMyCars");
			Assert.Null(AllCarsController.GetMyCarWithId("hyper"));
			Assert.NotNull(AllCarsController.GetMyCarWithId("hatch"));
		}
	}
}
