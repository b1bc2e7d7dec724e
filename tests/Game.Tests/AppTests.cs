/*
 * Drives whole app sessions through Play, which runs typed command lines and returns what they
 * print, and checks launching, syncing, push payloads, settings, energy and the popup's button
 * pool. A restart is modelled by reading play.prefs at the end of one session and passing it to
 * the next Play. Runs that expect answers from a server sit inside a using of Server, and the sync
 * test without one checks that it still starts. Static controller fields and events are set and
 * read directly between runs, so each assertion depends on the commands run before it in the same
 * session.
 */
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
			// On a fresh start "wait 1" prints FIRST_LAUNCH, and the launch counter stands at 1.
			Assert.Contains("FIRST_LAUNCH", play.Run("wait 1"));
			Assert.Equal("1", play.Run("show DataController.launchCount"));
			// Written before prefs is captured, so the restarted session begins with DE as its
			// saved country.
			ObscuredPrefs.SetString("settings", "{\"countryCode\":\"DE\"}");
			// Captured inside the using, before the session is disposed, so it carries both the
			// launch count and the settings.
			prefs = play.prefs;
		}
		using (var play = new Play(prefs))
		{
			// The second start must not be treated as a first launch, and the counter moves from 1
			// to 2.
			Assert.DoesNotContain("FIRST_LAUNCH", play.Run("wait 1"));
			Assert.Equal("2|DE", play.Lines("show DataController.launchCount", "show ApplicationController.instance.syncedData.countryCode"));
			// Full for an hour: the refill clock starts at the spend.
			EnergyDataController.lastFreeEnergyTime = Utilities.currentTimeStampDouble - 3600;
			EnergyDataController.UseEnergy(3);
			// Energy starts full at 10, so spending 3 leaves 7, and after 1.1 s it is still 7 even
			// though the last free energy time is an hour old.
			Assert.Equal("7", play.Run("wait 1.1", "show EnergyDataController.energy"));
			EnergyDataController.lastFreeEnergyTime = Utilities.currentTimeStampDouble - 301;
			// Moving the last free energy time 301 s back makes one unit due, so energy goes from
			// 7 to 8.
			Assert.Equal("8", play.Run("wait 1.1", "show EnergyDataController.energy"));
		}
	}

	[Fact]
	public void SyncGetsAUserIdAndAppliesTheServersSettingsOrFailsQuietlyWithoutIt()
	{
		string prefs;
		using (var play = new Play())
		{
			// No Server here, so this start has to finish without one; the checked values are
			// those of a player that was never synced.
			Assert.Equal("FIRST_LAUNCH|0", play.Lines("wait 1", "show DataController.instance.user_id", "show ApplicationController.instance.syncedData.countryCode"));
			// Settings kept from an earlier sync, whose campaigns the server has since ended.
			ObscuredPrefs.SetString("settings", "{\"promotions\":[{\"id\":\"old\"}]}");
			prefs = play.prefs;
		}
		using (new Server())
		using (var play = new Play(prefs))
		{
			int offersChanged = 0, campaignsChanged = 0;
			// The handlers count events, so the (1, 1) check below proves each event fires exactly
			// once for one sync.
			SyncedData.offersChanged += () => offersChanged++;
			SyncedData.campaignsChanged += () => campaignsChanged++;
			play.Run("wait 1");
			int id = DataController.instance.user_id;
			// A synced player has a positive id and a non-empty password.
			Assert.True(id > 0 && DataController.instance.pass != "");
			Assert.Equal("TR", ApplicationController.instance.syncedData.countryCode);
			Assert.Equal((1, 1), (offersChanged, campaignsChanged));
			play.Run("tap ApplicationController.referrerReceived friend", "wait 1");
			// A menu started from the pre-sync prefs must still see the id the server gave.
			using (Play.Menu(prefs))
				Assert.Equal(id, DataController.instance.user_id);
		}
	}

	[Fact]
	public void PushPayloadsGiveTicketsCoinsAndACarWithTheirPopups()
	{
		using (var play = Play.Menu())
		{
			// Each payload opens a popup; button0 is clicked before the next push so the second
			// message is read from a fresh popup.
			play.Run("push {\"freeTicket\":5}", "wait 0.1");
			Assert.Equal("You got 5 free tickets!|5", play.Lines("text Canvas/Popup/container/message", "show DataController.instance.tickets"));
			play.Run("click Canvas/Popup/container/button0", "push {\"freeCoin\":1500}", "wait 0.1");
			Assert.Equal("Coins have been added to your account.|1500", play.Lines("text Canvas/Popup/container/message", "show DataController.instance.coins"));
			// tap calls the named static callback with the given argument, as the platform would
			// on a referrer or a push registration.
			play.Run("tap ApplicationController.referrerReceived friend", "tap ApplicationController.pushRegistrationComplete token1");
			Assert.Equal("friend|token1", play.Lines("show DataController.instance.referrer", "show DataController.instance.pushToken"));
		}
	}

	[Fact]
	public void SettingsAreSavedAnnouncedAndResetAfterConfirming()
	{
		using (var play = Play.Menu())
		{
			float announced = -1;
			DataController.sensitivityChanged += v => announced = v;
			// The display is opened and given 0.1 s before the controls under Canvas/Settings are
			// driven.
			play.Run("tap SettingsController.display", "wait 0.1",
				"slider Canvas/Settings/container/sensitivity 3", "toggle Canvas/Settings/container/kmh off", "toggle Canvas/Settings/container/right off",
				"tapat Canvas/Settings/container/music Checkbox.OnPointerClick null",
				"tapat Canvas/Settings/container/control SelectBox.setValue wheel", "tapat Canvas/Settings/container/quality SelectBox.setValue high");
			Assert.Equal(3f, announced);
			// The box values "wheel" and "high" are stored as STEERING_WHEEL and quality level 2,
			// and quality 2 sets the global shader LOD to 500; muting music stores a volume of 0.
			Assert.Equal("False|False|0|STEERING_WHEEL|2|500", play.Lines("show DataController.instance.speedUnitKMH", "show DataController.instance.trafficDirRight",
				"show DataController.instance.musicVolume", "show DataController.instance.controlMode", "show DataController.instance.qualityLevel", "show Shader.globalMaximumLOD"));
			// button1 confirms the reset popup; afterwards the sensitivity pref is gone and the
			// app is back in the scenario scene.
			play.Run("tap SettingsController.buttonResetGameClicked", "wait 0.1", "click Canvas/Popup/container/button1");
			Assert.False(PlayerPrefs.HasKey("sensitivity"));
			Assert.Equal("scenario", play.Run("wait 0.1", "scene"));
		}
	}

	[Fact]
	public void EnergyIsUsedAndFilledWithCoinsOrRefusedWhenShort()
	{
		using (var play = Play.Menu())
		{
			// With 2 of 10 spent, the panel shows 8/10 and a fill price of 2,000 coins.
			EnergyDataController.UseEnergy(2);
			play.Run("tap EnergyManager.Display", "wait 0.1");
			Assert.Equal("8/10|2,000", play.Lines("text Canvas/Energy/container/current", "text Canvas/Energy/container/fill/price"));
			play.Run("click Canvas/Energy/container/fill", "wait 0.1");
			// The player has no coins yet, so the fill is refused with a popup and energy stays at
			// 8.
			Assert.Equal("You don't have enough coins for this item.|8", play.Lines("text Canvas/Popup/container/message", "show EnergyDataController.energy"));
			DataController.instance.addCoins(2500, CoinTransactionType.PUSH);
			play.Run("click Canvas/Energy/container/fill");
			// With 2,500 coins the fill costs 2,000, leaving 500, refills energy to 10 and closes
			// the panel.
			Assert.Equal("10|500|inactive", play.Lines("show EnergyDataController.energy", "show DataController.instance.coins", "active Canvas/Energy/container"));
		}
	}

	[Fact]
	public void PopupButtonsRunTheirActionOnceAndReturnToThePool()
	{
		using (var play = Play.Menu())
		{
			int taps = 0;
			PopupController.display("title", "message");
			// The first button is primary and the second is not, so the second takes the secondary
			// colour.
			PopupController.addButton("ok", () => taps++, true);
			PopupController.addButton("no", null, false);
			play.Run("wait 0.1");
			Assert.Equal(GameColors.popupButtonSecondary, PopupController.instance.activeButtons[1].buttonSprite.color);
			play.Run("click Canvas/Popup/container/button0", "wait 0.1");
			Assert.Equal(1, taps);
			Assert.False(PopupController.isOpen);
			// The clicked action ran once, the popup closed, and both buttons went back to the
			// usable pool.
			Assert.Equal(2, PopupController.instance.usableButtons.Count);
		}
	}
}
