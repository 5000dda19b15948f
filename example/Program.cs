// The host's part, in place of Unity and the scenes: it builds the scenes "MainMenu" and "GP" in code, then reads
// standard input a line at a time. A public method name of the loaded scene's manager presses that button, `esc`
// presses Escape for a frame, `wait S` runs S seconds of frames. After each line it prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Each frame advances this many seconds before Engine.Frame scales it by Time.timeScale, so
	/// "wait 1" runs 20 frames, and while the time scale is 0 those frames pass no game time at
	/// all.
	/// </summary>
	public const float FrameLength = 0.05f;
	/// <summary>
	/// Set by whichever scene build ran last, so Run's button lookup always targets the manager of
	/// the scene loaded at the latest frame, not one merely requested with a load.
	/// </summary>
	public static MonoBehaviour Manager;

	public static void Main()
	{
		Launch();
		Console.WriteLine(Show());
		// The loop ends at the end of input, or once Application.Quit has set Engine.quit; the
		// screen after the quitting line is still printed.
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
		{
			Run(line);
			Console.WriteLine(Show());
		}
	}

	/// <summary>Starts the game afresh on the menu, with no prefs.</summary>
	public static void Launch()
	{
		// Prefs are wiped and the time scale reset to 1, so a pause left by an earlier run can't
		// freeze the new one with a zero deltaTime.
		PlayerPrefs.DeleteAll();
		Time.timeScale = 1;
		Engine.quit = false;
		Engine.scenes = new[] { "MainMenu", "GP" };
		// The builder must be in place before the first Frame, because Frame calls it as soon as a
		// load is pending.
		Engine.build = name => { if (name == "MainMenu") BuildMenu(); else BuildRace(); };
		// Load only records the name; the Frame after it builds the menu and runs its Start, so
		// Manager is set by the time Launch returns.
		Engine.Load("MainMenu");
		Engine.Frame(FrameLength);
	}

	public static void Run(string line)
	{
		// A blank or all-space line yields no words and does nothing.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		if (words[0] == "esc")
		{
			Engine.Press(KeyCode.Escape);
			Engine.Frame(FrameLength);
		}
		else if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
		{
			// The frame count is rounded, so "wait 0.12" gives 0.12 / 0.05 = 2.4, or 2 frames, and
			// "wait 0.13" gives 2.6, or 3 frames. It stops early once a frame quits. A button that
			// loads a scene takes effect only at the next frame, so a short wait is needed to
			// reach it.
			for (int i = 0; i < Math.Round(seconds / FrameLength) && !Engine.quit; i++) Engine.Frame(FrameLength);
		}
		else if (Manager.GetType().GetMethod(words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly, Type.EmptyTypes) is MethodInfo button)
		{
			button.Invoke(Manager, null);
		}
		else Console.WriteLine("There is no button " + line.Trim());
	}

	public static string Show()
	{
		// An object under a hidden parent counts as hidden even if its own flag is set.
		var shown = Engine.objects.Where(o => o.activeInHierarchy).ToList();
		// Only the race scene builds a Slider, so the health and skybox part appears there alone.
		var health = GameObject.FindObjectsOfType<Slider>().FirstOrDefault();
		return $"scene {Engine.scene}, time scale {Time.timeScale}, sound {(GameObject.FindObjectsOfType<AudioSource>().All(s => s.mute) ? "muted" : "on")}"
			+ (health == null ? "" : $", health {health.value} of {health.maxValue}, skybox {RenderSettings.skybox?.name}")
			+ "\n  shown: " + string.Join(", ", shown.Select(o => o.GetComponent<Image>() is Image icon ? $"{o.name} ({icon.sprite?.name})" : o.name))
			+ "\n  texts: " + string.Join(", ", shown.Where(o => o.GetComponent<Text>() != null).Select(o => $"{o.name} \"{o.GetComponent<Text>().text}\""))
			+ "\n  prefs: " + string.Join(", ", new[] { "Sound", "coins", "unlocklevel", "car", "next", "unlock", "level", "demo" }.Select(k => $"{k} {PlayerPrefs.GetInt(k, 0)}"));
	}

	/// <summary>
	/// The new object registers itself in the current scene's object list, so this must run during
	/// a build. Children are kept in the order they are parented, which fixes their GetChild
	/// indexes.
	/// </summary>
	static GameObject Obj(string name, bool active = true, GameObject parent = null)
	{
		var o = new GameObject(name);
		o.SetActive(active);
		if (parent != null) o.transform.SetParent(parent.transform);
		return o;
	}

	static void BuildMenu()
	{
		// Fields are filled after AddComponent but before the next Frame runs Start, so Start sees
		// them all set.
		var mm = Obj("GameManagerMM").AddComponent<GameManagerMM>();
		Manager = mm;
		mm.Asource = Obj("Audio").AddComponent<AudioSource>();
		mm.Aclip = new AudioClip { name = "click" };
		mm.MainMenuPanel = Obj("MainMenuPanel");
		mm.GaragePanel = Obj("GaragePanel", false);
		mm.LevelSelectionPanel = Obj("LevelSelectionPanel", false);
		mm.QuitPanel = Obj("QuitPanel", false);
		mm.ModePanel = Obj("ModePanel", false);
		mm.notEnoughPricePanel = Obj("notEnoughPricePanel", false);
		mm.soundOn = new Sprite { name = "soundOn" };
		mm.soundOff = new Sprite { name = "soundOff" };
		mm.sound = Obj("sound");
		mm.sound.AddComponent<Image>().sprite = mm.soundOn;
		mm.Players = Obj("Players");
		mm.CoinText1 = Obj("CoinText1").AddComponent<Text>();
		mm.loadingScreen = Obj("loadingScreen", false);
	}

	static void BuildRace()
	{
		var gp = Obj("GameManagerGP").AddComponent<GameManagerGP>();
		Manager = gp;
		Obj("Music").AddComponent<AudioSource>();
		gp.DirectionalLight = Obj("DirectionalLight");
		gp.SkyboxMaterials = Enumerable.Range(1, 10).Select(i => new Material { name = "Skybox" + i }).ToArray();
		// Fifteen hidden cars, all tagged Player; each has its Body as child 0 and a hidden
		// JumpingPlatform as child 1.
		gp.PlayersArray = Enumerable.Range(1, 15).Select(i =>
		{
			var car = Obj("Car" + i, false);
			car.tag = "Player";
			Obj(car.name + "Body", true, car);
			Obj(car.name + "JumpingPlatform", false, car);
			return car;
		}).ToArray();
		gp.Gas = Obj("Gas");
		gp.brake = Obj("brake");
		gp.TimerObject = Obj("TimerObject");
		gp.TimerText = gp.TimerObject.AddComponent<Text>();
		gp.CoinsObject = Obj("CoinsObject", false);
		gp.CoinsText = gp.CoinsObject.AddComponent<Text>();
		gp.GameCompletePanel = Obj("GameCompletePanel", false);
		gp.GamePausedPanel = Obj("GamePausedPanel", false);
		gp.GameFailPanel = Obj("GameFailPanel", false);
		gp.StartPanel = Obj("StartPanel", false);
		gp.LoadingPanel = Obj("LoadingPanel", false);
		gp.objectiveTextStrings = Enumerable.Range(1, 10).Select(i => "Mission of level " + i).ToArray();
		// Level index i gets 50 + 10 × (i + 1) seconds, so the first level has 60 and the tenth
		// 150.
		gp.setTimer = Enumerable.Range(1, 10).Select(i => 50f + 10 * i).ToArray();
		// The mission text is a child of the start panel, so it is shown and hidden with that
		// panel.
		gp.StartMissionText = Obj("StartMissionText", true, gp.StartPanel).AddComponent<Text>();
		gp.HealthSlider = Obj("HealthSlider").AddComponent<Slider>();
		// Eleven levels; index 10 is the free mode level.
		gp.Levels = Enumerable.Range(1, 11).Select(i => Obj(i == 11 ? "FreeModeLevel" : "Level" + i, false)).ToArray();
		gp.StartingPositions = gp.Levels.Select((level, i) =>
		{
			// Each starting position is a child of its level and sits at x = 100 × index, so every
			// position differs and a test can tell which one the car was moved to.
			var position = Obj("StartingPosition" + (i + 1), true, level).transform;
			position.position = new Vector3(100 * i, 0, 0);
			return position;
		}).ToArray();
		gp.TimeRewardRewardedVideo = Obj("TimeRewardRewardedVideo", false);
		gp.HealthRewardRewardedVideo = Obj("HealthRewardRewardedVideo", false);
		gp.rccMobileButtonsScript = Obj("RCC_MobileButtons").AddComponent<RCC_MobileButtons>();
		gp.settingsPanel = Obj("settingsPanel", false);
		gp.RaceDemo = Obj("RaceDemo", false);
		gp.BrakeDemo = Obj("BrakeDemo", false);
		gp.MovementDemo = Obj("MovementDemo", false);
		gp.NitroDemo = Obj("NitroDemo", false);
		gp.NitroStatusDemo = Obj("NitroStatusDemo", false);
		gp.SettingDemo = Obj("SettingDemo", false);
		gp.TimeDemo = Obj("TimeDemo", false);
		gp.pauseDemo = Obj("pauseDemo", false);
	}
}
