using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class AppTests
{
	[Fact]
	public void StartCountsLaunchesRestoresSavedSettingsAndRegeneratesEnergy()
	{
		string prefs;
		using (var play = new Play())
		{
			Assert.Contains("FIRST_LAUNCH", play.Run("wait 1"));
			Assert.Equal("1", play.Run("show DataController.launchCount"));
			ObscuredPrefs.SetString("settings", "{\"countryCode\":\"DE\"}");
			DataController.instance.qualityLevel = 2;
			prefs = play.prefs;
		}
		using (var play = new Play(prefs))
		{
			Assert.DoesNotContain("FIRST_LAUNCH", play.Run("wait 1"));
			Assert.Equal("2\nDE\n60", play.Run("show DataController.launchCount", "show ApplicationController.instance.syncedData.countryCode", "show Application.targetFrameRate").Replace("\r", ""));
			Assert.Equal(2, QualitySettings.GetQualityLevel());
			EnergyDataController.UseEnergy(3);
			EnergyDataController.lastFreeEnergyTime = Utilities.currentTimeStampDouble - 301;
			Assert.Equal("8", play.Run("wait 1.1", "show EnergyDataController.energy"));
		}
	}

	[Fact]
	public void SyncGetsAUserIdAndAppliesTheServersSettingsOrFailsQuietlyWithoutIt()
	{
		string prefs;
		using (var play = new Play())
		{
			Assert.Equal("0", play.Run("wait 1", "show DataController.instance.user_id", "show ApplicationController.instance.syncedData.countryCode").Replace("\r", "").Replace("FIRST_LAUNCH\n", ""));
			prefs = play.prefs;
		}
		using (new Server())
		using (var play = new Play(prefs))
		{
			int offersChanged = 0;
			SyncedData.offersChanged += () => offersChanged++;
			play.Run("wait 1");
			int id = DataController.instance.user_id;
			Assert.True(id > 0 && DataController.instance.pass != "");
			Assert.Equal("TR", ApplicationController.instance.syncedData.countryCode);
			Assert.Equal(1, offersChanged);
			play.Run("tap ApplicationController.referrerReceived friend", "wait 1");
			using (var again = new Play(prefs))
			{
				again.Run("wait 1");
				Assert.Equal(id, DataController.instance.user_id);
			}
		}
	}

	[Fact]
	public void PushPayloadsGiveTicketsCoinsAndACarWithTheirPopups()
	{
		using (var play = new Play())
		{
			play.Run("wait 1", "push {\"freeTicket\":5}", "wait 0.1");
			Assert.Equal("You got 5 free tickets!\n5", play.Run("text Canvas/Popup/container/message", "show DataController.instance.tickets").Replace("\r", ""));
			play.Run("click Canvas/Popup/container/button0", "push {\"freeCoin\":1500}", "wait 0.1");
			Assert.Equal("Coins have been added to your account.\n1500", play.Run("text Canvas/Popup/container/message", "show DataController.instance.coins").Replace("\r", ""));
			play.Run("tap ApplicationController.referrerReceived friend", "tap ApplicationController.pushRegistrationComplete token1");
			Assert.Equal("friend\ntoken1", play.Run("show DataController.instance.referrer", "show DataController.instance.pushToken").Replace("\r", ""));
		}
	}

	[Fact]
	public void SettingsAreSavedAnnouncedAndResetAfterConfirming()
	{
		using (var play = new Play())
		{
			float announced = -1;
			DataController.sensitivityChanged += v => announced = v;
			play.Run("wait 1", "tap SettingsController.display", "wait 0.1",
				"slider Canvas/Settings/container/sensitivity 3", "toggle Canvas/Settings/container/kmh off", "toggle Canvas/Settings/container/right off",
				"tapat Canvas/Settings/container/music Checkbox.OnPointerClick null",
				"tapat Canvas/Settings/container/control SelectBox.setValue wheel", "tapat Canvas/Settings/container/quality SelectBox.setValue high");
			Assert.Equal(3f, announced);
			Assert.Equal("False\nFalse\n0\nSTEERING_WHEEL\n2\n500", play.Run("show DataController.instance.speedUnitKMH", "show DataController.instance.trafficDirRight",
				"show DataController.instance.musicVolume", "show DataController.instance.controlMode", "show DataController.instance.qualityLevel", "show Shader.globalMaximumLOD").Replace("\r", ""));
			play.Run("tap SettingsController.buttonResetGameClicked", "wait 0.1", "click Canvas/Popup/container/button1");
			Assert.False(PlayerPrefs.HasKey("sensitivity"));
			Assert.Equal("scenario", play.Run("wait 0.1", "scene"));
		}
	}

	[Fact]
	public void EnergyIsUsedAndFilledWithCoinsOrRefusedWhenShort()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			EnergyDataController.UseEnergy(2);
			play.Run("tap EnergyManager.Display", "wait 0.1");
			Assert.Equal("8/10\n2,000", play.Run("text Canvas/Energy/container/current", "text Canvas/Energy/container/fill/price").Replace("\r", ""));
			play.Run("click Canvas/Energy/container/fill", "wait 0.1");
			Assert.Equal("You don't have enough coins for this item.\n8", play.Run("text Canvas/Popup/container/message", "show EnergyDataController.energy").Replace("\r", ""));
			DataController.instance.addCoins(2500, CoinTransactionType.PUSH);
			play.Run("click Canvas/Energy/container/fill");
			Assert.Equal("10\n500\ninactive", play.Run("show EnergyDataController.energy", "show DataController.instance.coins", "active Canvas/Energy/container").Replace("\r", ""));
		}
	}

	[Fact]
	public void CoinTransactionsAreKeptForTheSyncAndVipLevelFollowsPoints()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			for (int i = 0; i < 25; i++) DataController.instance.addCoins(10, CoinTransactionType.PUSH);
			DataController.instance.removeCoins(50, CoinTransactionType.UPGRADE);
			Assert.Equal(200, DataController.instance.coins);
			var kept = Newtonsoft.Json.JsonConvert.DeserializeObject<StoredTransaction[]>(DataController.instance.latestCointransactions);
			Assert.Equal(20, kept.Length);
			Assert.Equal(-50, kept[kept.Length - 1].coins);
			Assert.Equal(CoinTransactionType.UPGRADE, kept[kept.Length - 1].transactionType);
			ObscuredPrefs.SetInt("vipPoint", 300);
			Assert.Equal(2, DataController.instance.playerVipLevel);
			Assert.Equal(0.15f, DataController.instance.getVipProgress(), 3);
			Assert.Null(DataController.instance.getPriceOf("rfm.coins_1"));
		}
	}

	[Fact]
	public void PopupButtonsRunTheirActionOnceAndReturnToThePool()
	{
		using (var play = new Play())
		{
			play.Run("wait 1");
			int taps = 0;
			PopupController.display("title", "message");
			PopupController.addButton("ok", () => taps++, true);
			PopupController.addButton("no", null, false);
			play.Run("wait 0.1");
			Assert.Equal(GameColors.popupButtonSecondary, PopupController.instance.activeButtons[1].buttonSprite.color);
			play.Run("click Canvas/Popup/container/button0", "wait 0.1");
			Assert.Equal(1, taps);
			Assert.False(PopupController.isOpen);
			Assert.Equal(2, PopupController.instance.usableButtons.Count);
			Assert.True(MenuSoundController.instance.pool[(int)AudioType.UI_CLICK].sources[0].isPlaying);
			MenuSoundController.stopMenuMusic();
			Assert.False(MenuSoundController.instance.audioMusic.isPlaying);
		}
	}
}
