using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each thing the two scenes do, built and run by the example's host, then the rules they rest on. The engine
/// is static, so these run one at a time.
/// </summary>
public class GameManagerTests
{
	/// <summary>
	/// The cast throws if the other scene is loaded, so each test uses the property that matches
	/// the scene it has just loaded.
	/// </summary>
	static GameManagerMM Menu => (GameManagerMM)Host.Manager;
	static GameManagerGP Race => (GameManagerGP)Host.Manager;
	/// <summary>
	/// True only when every audio source in the loaded scene is muted.
	/// </summary>
	static bool Muted => GameObject.FindObjectsOfType<AudioSource>().All(s => s.mute);

	/// <summary>Runs the lines as the example reads them, and returns what the stand-ins printed.</summary>
	static string Run(params string[] lines)
	{
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		// Unlike Host.Main, this prints no screen after each line, so the captured text holds only
		// what the game and its devices printed.
		foreach (var line in lines) Host.Run(line);
		Console.SetOut(console);
		return output.ToString();
	}

	/// <summary>A new launch, then the race that the menu button starts, set up, with its tutorial done.</summary>
	static GameManagerGP StartRace(string button = "Level1")
	{
		Host.Launch();
		// Set after Launch, since Launch deletes every pref; this makes the race skip its
		// tutorial. The single frame that follows loads the race and runs its Start.
		PlayerPrefs.SetInt("demo", 1);
		Run(button, "wait 0.05");
		return Race;
	}

	static void Shown(params GameObject[] objects) => Assert.All(objects, o => Assert.True(o.activeInHierarchy, o.name + " is hidden"));
	static void Hidden(params GameObject[] objects) => Assert.All(objects, o => Assert.False(o.activeInHierarchy, o.name + " is shown"));
	/// <summary>
	/// A default of -1 tells an unset key apart from a stored 0.
	/// </summary>
	static int Pref(string key) => PlayerPrefs.GetInt(key, -1);

	[Theory]
	[InlineData("MainMenu", 1, true)]
	[InlineData("MainMenu", 0, false)]
	[InlineData("GP", 1, true)]
	public void StartAppliesTheSoundPref(string scene, int sound, bool muted)
	{
		Host.Launch();
		PlayerPrefs.SetInt("Sound", sound);
		// Loading the scene and running one frame replaces the menu with the scene under test, so
		// its Start reads the pref set just before.
		Engine.Load(scene);
		Run("wait 0.05");
		Assert.Equal(muted, Muted);
	}

	[Fact]
	public void MenuShowsTheCoinsPref()
	{
		Host.Launch();
		PlayerPrefs.SetInt("coins", 250);
		Run("wait 0.05");
		Assert.Equal("250", Menu.CoinText1.text);
	}

	[Fact]
	public void EscapeTogglesTheMainMenuAndQuitPanelOnly()
	{
		Host.Launch();
		Run("esc");
		Shown(Menu.QuitPanel);
		Hidden(Menu.MainMenuPanel);
		Run("esc");
		Shown(Menu.MainMenuPanel);
		Hidden(Menu.QuitPanel);
		// From the garage, Escape changes neither the main menu nor the quit panel.
		Run("playButton", "esc");
		Shown(Menu.GaragePanel);
		Hidden(Menu.MainMenuPanel, Menu.QuitPanel);
	}

	[Fact]
	public void SoundToggleFlipsThePrefTheSourcesAndTheIcon()
	{
		Host.Launch();
		Run("SoundOnOff");
		Assert.Equal((1, true), (Pref("Sound"), Muted));
		Assert.Same(Menu.soundOff, Menu.sound.GetComponent<Image>().sprite);
		Run("SoundOnOff");
		Assert.Equal((0, false), (Pref("Sound"), Muted));
		Assert.Same(Menu.soundOn, Menu.sound.GetComponent<Image>().sprite);
	}

	[Fact]
	public void PlayClicksAndOpensTheGarage()
	{
		Host.Launch();
		Assert.Contains("[sound] click", Run("playButton"));
		Shown(Menu.GaragePanel);
		Hidden(Menu.MainMenuPanel);
	}

	[Fact]
	public void ChallengeModeOpensLevelSelection()
	{
		Host.Launch();
		// The mode panel is shown directly here rather than reached through the menu buttons.
		Menu.ModePanel.SetActive(true);
		Run("ChallengeMode");
		Shown(Menu.LevelSelectionPanel);
		Hidden(Menu.ModePanel);
	}

	[Fact]
	public void BackStepsToTheMainMenuWithAnAdEachPress()
	{
		Host.Launch();
		var menu = Menu;
		menu.MainMenuPanel.SetActive(false);
		menu.LevelSelectionPanel.SetActive(true);
		var output = Run("BackButton");
		Shown(menu.ModePanel);
		Hidden(menu.LevelSelectionPanel);
		output += Run("BackButton");
		Shown(menu.GaragePanel);
		Hidden(menu.ModePanel);
		output += Run("BackButton");
		Shown(menu.MainMenuPanel);
		Hidden(menu.GaragePanel);
		menu.MainMenuPanel.SetActive(false);
		menu.notEnoughPricePanel.SetActive(true);
		output += Run("BackButton");
		Shown(menu.GaragePanel);
		Hidden(menu.notEnoughPricePanel);
		// Splitting on the ad line gives n + 1 pieces for n ads, so four back presses must print
		// four ads.
		Assert.Equal(4, output.Split("[ad] Unity Ads video").Length - 1);
	}

	[Fact]
	public void QuitAsksThenGoesBackOrQuits()
	{
		Host.Launch();
		Run("QuitButton");
		Shown(Menu.QuitPanel);
		Hidden(Menu.MainMenuPanel);
		Run("QuitNo");
		Shown(Menu.MainMenuPanel);
		Hidden(Menu.QuitPanel);
		Run("QuitButton", "QuitYes");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void RateUsAndMoreGamesOpenTheirStorePages()
	{
		Host.Launch();
		var output = Run("RateUs", "moreGames");
		Assert.Contains("opens https://play.google.com/store/apps/developer?id=com.SampleStudio", output);
		Assert.Contains("opens https://play.google.com/store/apps/developer?id=Sample+Studio", output);
	}

	[Fact]
	public void LevelButtonsStoreTheirIndexAndLoadTheRaceAfterAnInterstitial()
	{
		// Button Level n stores n - 1, so Level1 stores 0. The regex requires the cache line to
		// follow the show line directly, since "." does not match a line break.
		for (int n = 1; n <= 10; n++)
		{
			Host.Launch();
			Assert.Matches("shows an interstitial.*\n.*caches an interstitial", Run("Level" + n));
			Assert.Equal(n - 1, Pref("unlocklevel"));
			Shown(Menu.loadingScreen);
			Run("wait 0.05");
			Assert.Equal("GP", Engine.scene);
		}
	}

	[Fact]
	public void CoinRewardAddsAThousandAndReloadsTheMenu()
	{
		Host.Launch();
		var before = Menu;
		// Both presses land before the reload frame, so the coins add up to 2000, and the reloaded
		// menu shows them.
		Run("MyCoinsGet", "MyCoinsGet", "wait 0.05");
		Assert.Equal(2000, Pref("coins"));
		Assert.NotSame(before, Menu);
		Assert.Equal("2000", Menu.CoinText1.text);
	}

	[Fact]
	public void MenuLevelUnlockRewardResumesAndReloadsTheMenu()
	{
		Host.Launch();
		var before = Menu;
		Time.timeScale = 0;
		Run("My_levelsGet", "My_levelsGet", "wait 0.05");
		Assert.Equal((1f, 2, 1), (Time.timeScale, Pref("unlock"), Pref("level")));
		Assert.NotSame(before, Menu);
	}

	[Fact]
	public void ResetDeletesEveryPref()
	{
		Host.Launch();
		// Without a wait, Level2 only queues the race, so the reset still reaches the menu's
		// manager.
		Run("MyCoinsGet", "SoundOnOff", "Level2", "playerprefsdelete");
		Assert.Equal((-1, -1, -1), (Pref("coins"), Pref("Sound"), Pref("unlocklevel")));
	}

	[Theory]
	[InlineData(0)]
	[InlineData(2)]
	[InlineData(7)]
	public void RaceSetsUpTheChosenLevelAndCarFrozenBehindStartPanel(int level)
	{
		Host.Launch();
		// Car pref 4 picks PlayersArray[4], and button Level(level + 1) picks level index level.
		PlayerPrefs.SetInt("car", 4);
		Run("Level" + (level + 1), "wait 0.05");
		var race = Race;
		var car = race.PlayersArray[4];
		Assert.Equal("Skybox" + (level + 1), RenderSettings.skybox.name);
		Assert.Equal(race.objectiveTextStrings[level], race.StartMissionText.text);
		Assert.Equal((30f, 30f), (race.HealthSlider.value, race.HealthSlider.maxValue));
		// The timer may sit up to 0.1 s below its starting value when this is checked.
		Assert.InRange(race.MyTimer, race.setTimer[level] - 0.1f, race.setTimer[level]);
		Shown(car, race.Levels[level], race.StartPanel, race.TimerObject);
		Assert.Single(race.PlayersArray, p => p.activeSelf);
		Assert.Single(race.Levels, l => l.activeSelf);
		Assert.Equal(race.StartingPositions[level].position, car.transform.position);
		// Index 2 is the only case here with the light off, and index 7 the only one with the
		// jumping platform (child 1) shown.
		Assert.Equal(level != 2, race.DirectionalLight.activeSelf);
		Assert.Equal(level == 7, car.transform.GetChild(1).gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void FreeModeSetsUpAnUntimedRaceUnderAnyOfTheTenSkyboxes()
	{
		var skyboxes = new HashSet<string>();
		// The skybox is picked at random, so with 200 runs the chance that one of the ten is never
		// drawn is at most 10 × 0.9^200, about 7 in a billion.
		for (int run = 0; run < 200; run++)
		{
			StartRace("FreeMode");
			skyboxes.Add(RenderSettings.skybox.name);
		}
		var race = Race;
		Assert.Equal((10, "GP"), (Pref("unlocklevel"), Engine.scene));
		Assert.DoesNotContain(race.StartMissionText.text, race.objectiveTextStrings);
		Assert.InRange(race.MyTimer, 9999.9f, 10000f);
		Assert.Equal(30f, race.HealthSlider.value);
		Shown(race.CoinsObject, race.Levels[10]);
		Hidden(race.TimerObject);
		Assert.Equal(race.StartingPositions[10].position, race.PlayersArray[0].transform.position);
		Assert.Equal(10, skyboxes.Count);
	}

	[Fact]
	public void StartButtonHidesTheStartPanelAndResumes()
	{
		var race = StartRace();
		Run("startButton");
		Hidden(race.StartPanel);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void HudCountsDownInGameTimeAsMinutesAndSeconds()
	{
		var race = StartRace();
		race.MyTimer = 75.4f;
		race.MyCoins = 7;
		// The start panel still freezes time here, so 75.4 stays put and shows as 1:15. After the
		// start button, 600 less 2 seconds is 598, or 9:58.
		Run("wait 1");
		Assert.Equal(("1:15", "7"), (race.TimerText.text, race.CoinsText.text));
		race.MyTimer = 600;
		Run("startButton", "wait 2");
		Assert.Equal("9:58", race.TimerText.text);
	}

	[Fact]
	public void EscapeOrPauseButtonPausesAndResumes()
	{
		var race = StartRace();
		// Escape while the start panel is up leaves the time scale at 0.
		Run("esc", "esc");
		Assert.Equal(0f, Time.timeScale);
		Run("startButton", "esc");
		Shown(race.GamePausedPanel);
		Assert.Equal(0f, Time.timeScale);
		Run("esc");
		Hidden(race.GamePausedPanel);
		Assert.Equal(1f, Time.timeScale);
		Run("PauseGameButton");
		Shown(race.GamePausedPanel);
		Assert.Equal(0f, Time.timeScale);
		Run("ResumeButton");
		Hidden(race.GamePausedPanel);
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RaceFailsByTimeOrHealthOnceTheRewardIsDeclined(bool byTime)
	{
		var race = StartRace();
		Run("startButton");
		// The timer is set just above 15 s, so the time offer appears within 0.2 s; declining it
		// then lets the timer run to zero.
		if (byTime) race.MyTimer = 15.1f;
		else race.HealthSlider.value = 0;
		Run("wait 0.2", "Canceladplay");
		Hidden(race.TimeRewardRewardedVideo, race.HealthRewardRewardedVideo);
		Assert.Equal((1f, false), (Time.timeScale, Muted));
		if (byTime) race.MyTimer = 0.1f;
		Run("wait 0.2");
		Hidden(race.Gas, race.brake, race.TimerObject);
		// After running out, the fail panel is still hidden 1.4 s later and shown by 1.8 s,
		// pausing and muting the race. A reward button still resumes it afterwards.
		Run("wait 1.2");
		Hidden(race.GameFailPanel);
		Assert.False(Muted);
		Run("wait 0.4");
		Shown(race.GameFailPanel);
		Assert.Equal((0f, true), (Time.timeScale, Muted));
		Run(byTime ? "My_Rewardtime" : "My_RewardHealth", "wait 2");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void NoRewardOrFailOnceTheRaceIsComplete()
	{
		var race = StartRace();
		Run("startButton");
		// The complete panel is shown directly so the race counts as finished before time and
		// health both run out.
		race.GameCompletePanel.SetActive(true);
		race.MyTimer = 0.1f;
		race.HealthSlider.value = 0;
		Run("wait 2");
		Shown(race.Gas, race.brake);
		Hidden(race.GameFailPanel, race.TimeRewardRewardedVideo, race.HealthRewardRewardedVideo);
	}

	[Theory]
	[InlineData("RestartButton", 1)]
	[InlineData("NextButton", 1)]
	[InlineData("MainmenuButton", -1)]
	public void LeavingTheRaceShowsLoadingAndAnAdAndLoadsTheMenu(string button, int next)
	{
		var race = StartRace();
		Assert.Contains("[ad] Unity Ads video", Run(button));
		Shown(race.LoadingPanel);
		// Restart and Next store 1 under "next"; the main menu button leaves it unset.
		Assert.Equal(next, Pref("next"));
		Run("wait 0.05");
		Assert.Equal("MainMenu", Engine.scene);
	}

	[Fact]
	public void TimeRewardIsOfferedOnceAt15SecondsAndAdds30()
	{
		var race = StartRace();
		Run("startButton");
		race.MyTimer = 15.1f;
		Run("wait 0.2");
		Shown(race.TimeRewardRewardedVideo);
		Assert.Equal((0f, true), (Time.timeScale, Muted));
		float offeredAt = race.MyTimer;
		Assert.InRange(offeredAt, 14.9f, 15f);
		Run("My_Rewardtime");
		Hidden(race.TimeRewardRewardedVideo);
		// The reward adds exactly 30 s to the time the offer froze at, and undoes the pause and
		// mute.
		Assert.Equal((offeredAt + 30, 1f, false), (race.MyTimer, Time.timeScale, Muted));
		// Going under 15 s a second time brings no new offer.
		race.MyTimer = 10;
		Run("wait 0.2");
		Hidden(race.TimeRewardRewardedVideo);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void HealthRewardIsOfferedOnceWhenHealthRunsOutAndRefillsIt()
	{
		var race = StartRace();
		Run("startButton");
		race.HealthSlider.value = 0;
		Run("wait 0.1");
		Shown(race.HealthRewardRewardedVideo, race.Gas);
		Assert.Equal((0f, true), (Time.timeScale, Muted));
		Run("My_RewardHealth", "wait 2");
		Hidden(race.HealthRewardRewardedVideo, race.GameFailPanel);
		Assert.Equal((30f, 1f, false), (race.HealthSlider.value, Time.timeScale, Muted));
		// A second loss of health brings no offer, and the gas button is hidden.
		race.HealthSlider.value = 0;
		Run("wait 0.1");
		Hidden(race.HealthRewardRewardedVideo, race.Gas);
	}

	[Fact]
	public void RaceLevelUnlockRewardShowsLoadingAndReturnsToTheMenu()
	{
		var race = StartRace();
		Run("My_levelsGet");
		Shown(race.LoadingPanel);
		Assert.Equal((1f, 1, 1), (Time.timeScale, Pref("unlock"), Pref("level")));
		Run("wait 0.05");
		Assert.Equal("MainMenu", Engine.scene);
	}

	[Fact]
	public void SettingsChooseTheControllerAndResume()
	{
		var race = StartRace();
		// Each button pairs with the controller mode it should select.
		foreach (var (button, mode) in new[] { ("tilt", 1), ("steering", 2), ("arrowbuttons", 0) })
		{
			Run("SettingsBtn");
			Shown(race.settingsPanel);
			Assert.Equal(0f, Time.timeScale);
			Run(button);
			Hidden(race.settingsPanel);
			Assert.Equal((1f, mode), (Time.timeScale, race.rccMobileButtonsScript.controller));
		}
	}

	[Fact]
	public void TutorialWalksItsEightStepsFromTheRaceStart()
	{
		Host.Launch();
		// No demo pref is set after Launch, so the tutorial runs, and its first step shows 2.1 s
		// after the start. Each confirmed step is followed by 3.1 s before the next check.
		Run("Level1", "wait 0.05", "startButton", "wait 2.1");
		var race = Race;
		var steps = new[] { race.RaceDemo, race.BrakeDemo, race.MovementDemo, race.NitroDemo, race.NitroStatusDemo, race.SettingDemo, race.TimeDemo, race.pauseDemo };
		foreach (var step in steps)
		{
			Shown(step);
			Assert.Equal(0f, Time.timeScale);
			Run("OKButton");
			Hidden(step);
			Assert.Equal(1f, Time.timeScale);
			Run("wait 3.1");
		}
		Hidden(steps);
		Assert.Equal(1, Pref("demo"));
	}

	[Fact]
	public void NoTutorialOnceItsFirstStepWasConfirmed()
	{
		var race = StartRace();
		// Three seconds covers the delay after which the first tutorial step would otherwise
		// appear.
		Run("startButton", "wait 3");
		Hidden(race.RaceDemo);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheLevelChosenInTheMenuIsRacedAndLeavingKeepsEveryPref()
	{
		Host.Launch();
		// The wait after the coin reward lets the menu reload, so SoundOnOff reaches the new
		// manager. Level5 stores 4 and races with Skybox5.
		Run("MyCoinsGet", "wait 0.05", "SoundOnOff", "playButton", "ChallengeMode", "Level5", "wait 0.05");
		Shown(Race.Levels[4]);
		Assert.Equal(("GP", "Skybox5", true), (Engine.scene, RenderSettings.skybox.name, Muted));
		Run("startButton", "MainmenuButton", "wait 0.05");
		Assert.Equal(("MainMenu", true, "1000"), (Engine.scene, Muted, Menu.CoinText1.text));
		Assert.Equal((1000, 1, 4), (Pref("coins"), Pref("Sound"), Pref("unlocklevel")));
	}
}
