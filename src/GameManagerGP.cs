/*
 * Runs one race in the gameplay scene. Start reads the saved car, level and sound choices and sets
 * up that level, frozen behind a start panel. Update counts the timer down, toggles pause on
 * Escape and watches both time and health. Time and health each offer a reward panel once; that
 * panel freezes and mutes the game until My_Rewardtime, My_RewardHealth or Canceladplay resumes
 * play and clears its flag, and after that, running out starts PanelDelay and the fail panel.
 * Time.timeScale is shared by all panels: each sets it to 0, and its closing button restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
public class GameManagerGP : MonoBehaviour {

	public GameObject DirectionalLight;
	public Material[] SkyboxMaterials;
	public GameObject[] PlayersArray;
	public GameObject Gas;
	public GameObject brake;
	//timer objects
	public GameObject TimerObject;
	public Text TimerText;
	/// <summary>
	/// Seconds left in the race. Update lowers it by scaled delta time, so it stops whenever
	/// timeScale is 0.
	/// </summary>
	[HideInInspector] public float MyTimer;
	//coins objects
	public GameObject CoinsObject;
	public Text CoinsText;
	/// <summary>
	/// Shown in CoinsText every frame. This class only zeroes it and never raises it.
	/// </summary>
	[HideInInspector] public int MyCoins;
	// panels
	public GameObject GameCompletePanel;
	public GameObject GamePausedPanel;
	public GameObject GameFailPanel;
	public GameObject StartPanel;
	public GameObject LoadingPanel;
	//time scale to go back to when the pause panel closes
	float PausedTimeScale;
	//mission text
	public string[] objectiveTextStrings;
	//set timers
	public float[] setTimer;
	//mission text
	 public Text StartMissionText;
	/// <summary>
	/// Set by the car loop in Start, and it must be set before the level loop moves it to a start
	/// pose.
	/// </summary>
	GameObject player;
	//health slider
	public Slider HealthSlider;
	//Starting positions
	public Transform[] StartingPositions;
	//set levels 
	public GameObject[] Levels;
	//rewarded video objects
	public GameObject TimeRewardRewardedVideo;
	/// <summary>
	/// Stays true until the time reward is taken or cancelled. While it is true, Update reopens the
	/// time offer every frame once MyTimer is at 15 or below.
	/// </summary>
	bool TimeCheckRewardedVideo;
	public GameObject HealthRewardRewardedVideo;
	/// <summary>
	/// Stays true until the health reward is taken or cancelled. While it is true, reaching zero
	/// health reopens the health offer instead of failing the race.
	/// </summary>
	bool HealthCheckRewardedVideo;
	//set when the race fails, so the fail panel is shown once
	bool RaceFailed;
	//controllers object
	public RCC_MobileButtons rccMobileButtonsScript;
	public GameObject settingsPanel;
	public GameObject RaceDemo;
	public GameObject BrakeDemo;
	public GameObject MovementDemo;
	public GameObject NitroDemo;
	public GameObject NitroStatusDemo;
	public GameObject SettingDemo;
	public GameObject TimeDemo;
	public GameObject pauseDemo;
	public int GetBoost;
	/// <summary>
	/// Shows the start panel with time frozen; play only begins when startButton sets timeScale
	/// back to 1.
	/// </summary>
	void Start () {
		Time.timeScale = 1;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		StartPanel.SetActive(true);
		Time.timeScale = 0;
		//rewarded video bools
		TimeCheckRewardedVideo = true;
		HealthCheckRewardedVideo = true;
		GetBoost = 0;
		MyCoins = 0;
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		// Sound pref 0 unmutes and 1 mutes each AudioSource that exists at this moment.
		if (PlayerPrefs.GetInt("Sound", 0) == 0)
		{
			foreach (var audioSource in audioSourceObjects)
			{
				audioSource.mute = false; // unmute the audio 
			}
		}
		else if (PlayerPrefs.GetInt("Sound", 0) == 1)
		{
			foreach (var audioSource in audioSourceObjects)
			{
				audioSource.mute = true;// mute the audio
			}
		}
		// Activates the car whose index equals the car pref. PlayersArray needs 15 entries, and
		// the pref must be 0 to 14 for player to be assigned.
		for (int i=0; i<=14; i++) 
		{
			if (PlayerPrefs.GetInt("car", 0) == i) 
			{
				PlayersArray[i].SetActive(true);
				player = PlayersArray [i];
			}
		
		}
		// Levels 0 to 9 take the skybox, mission text, timer, level object and start pose from the
		// same index, so each of those arrays needs at least 10 entries. Health starts full at 30.
		for (int i=0; i<=9; i++) 
		{
			if (PlayerPrefs.GetInt("unlocklevel", 0) == i) 
			{
				RenderSettings.skybox = SkyboxMaterials [i];
				StartMissionText.text = objectiveTextStrings [i];
				HealthSlider.maxValue = 30;
				HealthSlider.value = 30;
				MyTimer = setTimer [i];
				Levels [i].SetActive (true);
				player.transform.position = StartingPositions [i].position;
				player.transform.rotation = StartingPositions [i].rotation;
			}
		}
		if (PlayerPrefs.GetInt("unlocklevel", 0) == 2) 
		{
			DirectionalLight.SetActive (false); //set main directional light false in jungle level
		}
		if (PlayerPrefs.GetInt("unlocklevel", 0) == 7) 
		{
			GameObject.FindGameObjectWithTag ("Player").transform.GetChild (1).gameObject.SetActive (true); //for jumping platform in city level
		}
		// Level 10 is free mode. The integer Random.Range excludes 10, so the skybox is one of 0
		// to 9. The timer is hidden and set to 10000 seconds (about 166 minutes), and the coin
		// counter is shown instead.
		if (PlayerPrefs.GetInt("unlocklevel", 0) == 10) 
		{
			RenderSettings.skybox = SkyboxMaterials [Random.Range (0, 10)];
			StartMissionText.text = "Collect as many coins as you can and get reward.";
			HealthSlider.maxValue = 30;
			HealthSlider.value = 30;
			MyTimer = 10000;
			TimerObject.SetActive (false);
			CoinsObject.SetActive (true);
			Levels [10].SetActive (true);
			player.transform.position = StartingPositions [10].position;
			player.transform.rotation = StartingPositions [10].rotation;
		}
	}
	/// <summary>
	/// Example: MyTimer 75.4 gives minutes = 1 and seconds = floor(75.4 - 60) = 15, which displays
	/// as 1:15.
	/// </summary>
	void Update()
	{
		MyTimer -= Time.deltaTime;
		int minutes = Mathf.FloorToInt(MyTimer / 60F);
		int seconds = Mathf.FloorToInt(MyTimer - minutes * 60);
		string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);

		TimerText.text = niceTime;
		CoinsText.text = MyCoins +"";
		if (!GamePausedPanel.activeInHierarchy) 
		{
			if (Input.GetKeyDown (KeyCode.Escape)) {
				GamePausedPanel.SetActive (true);
				// Saving the current scale lets resume return to it, so a pause opened over a
				// frozen panel does not unfreeze the game.
				PausedTimeScale = Time.timeScale;
				Time.timeScale = 0;
			}
		} else if (GamePausedPanel.activeInHierarchy) 
		{
			if (Input.GetKeyDown (KeyCode.Escape)) {
				GamePausedPanel.SetActive (false);
				Time.timeScale = PausedTimeScale;
			}
		}
		// PanelDelay sets RaceFailed before its first yield, so the next frame already sees it and
		// the coroutine is started only once.
		if (MyTimer <= 15 && MyTimer <= 0 && !GameCompletePanel.activeInHierarchy && !RaceFailed) {
			StartCoroutine (PanelDelay());
		}
		// ShowRewardedVideo sets timeScale to 0, which halts MyTimer, so the offer stays open
		// until a button clears the flag.
		if (TimeCheckRewardedVideo && MyTimer <= 15 && !GameCompletePanel.activeInHierarchy) {
			ShowRewardedVideo (TimeRewardRewardedVideo);
		}
		// Running out of health ends the race the same way as running out of time, once its
		// reward has been offered.
		if (HealthSlider.value <= 0 && !GameCompletePanel.activeInHierarchy) {
			if (HealthCheckRewardedVideo) {
				ShowRewardedVideo (HealthRewardRewardedVideo);
			} else if (!RaceFailed) {
				StartCoroutine (PanelDelay());
			}
		}
	}
	/// <summary>
	/// Offers a reward: freezes the game and mutes everything under its panel.
	/// </summary>
	void ShowRewardedVideo(GameObject rewardedVideo)
	{
		rewardedVideo.SetActive (true);
		Time.timeScale = 0;
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		foreach (var audioSource in audioSourceObjects)
		{
			audioSource.mute = true;// mute the audio
		}
	}
	/// <summary>
	/// Hides the driving controls and timer at once. The wait uses scaled time, so a pause during
	/// those 1.5 seconds delays the fail panel.
	/// </summary>
	public IEnumerator PanelDelay()
	{
		RaceFailed = true;
		brake.SetActive(false);
		Gas.SetActive(false);
		TimerObject.SetActive(false);
		yield return new WaitForSeconds (1.5f);
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		foreach (var audioSource in audioSourceObjects)
		{
			audioSource.mute = true;// mute the audio
		}
		GameFailPanel.SetActive(true);
		Time.timeScale = 0;
	}

	/// <summary>
	/// LoadScene completes at the end of the frame, so the ad call below still runs in this frame.
	/// </summary>
	public void RestartButton()
	{
		LoadingPanel.SetActive (true);
		PlayerPrefs.SetInt("next",1);
		SceneManager.LoadScene("MainMenu");
		Advertisement.Show ();
	}
	/// <summary>
	/// Behaves exactly like RestartButton.
	/// </summary>
	public void NextButton()
	{
		LoadingPanel.SetActive (true);
		PlayerPrefs.SetInt ("next", 1);
		SceneManager.LoadScene ("MainMenu");
		Advertisement.Show ();
	}
	public void MainmenuButton()
	{
		LoadingPanel.SetActive (true);
		SceneManager.LoadScene ("MainMenu");
		Advertisement.Show ();
	}
	public void ResumeButton()
	{
		GamePausedPanel.SetActive(false);
		Time.timeScale = PausedTimeScale;
	}
	public void PauseGameButton()
	{
		GamePausedPanel.SetActive (true);
		PausedTimeScale = Time.timeScale;
		Time.timeScale = 0;
	}
	/// <summary>
	/// The tutorial chain runs only while the demo pref is 0; OKButton sets it to 1 on the first
	/// tutorial panel.
	/// </summary>
	public void startButton()
	{
		Time.timeScale = 1;
		StartPanel.SetActive (false);
		if (PlayerPrefs.GetInt ("demo", 0) == 0) {
			StartCoroutine (DemoRaceRoutine ());
		}
	}
	/// <summary>
	/// Refills health and resumes play. The cleared flag means that if health reaches 0 again,
	/// Update goes straight to PanelDelay.
	/// </summary>
	public void My_RewardHealth()
	{
		
		HealthSlider.value = HealthSlider.maxValue;
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		foreach (var audioSource in audioSourceObjects)
		{
			audioSource.mute = false; // unmute the audio
		}
		Time.timeScale = 1;
		HealthRewardRewardedVideo.SetActive (false);
		HealthCheckRewardedVideo = false;
	}
	/// <summary>
	/// Adds 30 seconds, so an offer taken at 14.9 leaves 44.9. With the flag cleared, reaching 0
	/// later fails the race.
	/// </summary>
	public void My_Rewardtime()
	{

		MyTimer= MyTimer + 30;
		Time.timeScale = 1;
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		foreach (var audioSource in audioSourceObjects)
		{
			audioSource.mute = false; // unmute the audio
		}
		TimeRewardRewardedVideo.SetActive (false);
		TimeCheckRewardedVideo = false;
	}
	/// <summary>
	/// Resets timeScale because it is static and carries over into the next scene.
	/// </summary>
	public void My_levelsGet()
	{
		Time.timeScale = 1;
		PlayerPrefs.SetInt("unlock",PlayerPrefs.GetInt("unlock",0)+1);
		PlayerPrefs.SetInt("level", 1);
		LoadingPanel.SetActive(true);
		SceneManager.LoadScene("MainMenu");
	}
	/// <summary>
	/// Closes whichever offer is open, checking time first, without granting its reward. The flag
	/// is still cleared, so that offer never returns.
	/// </summary>
	public void Canceladplay()
	{
		
		if (TimeRewardRewardedVideo.activeInHierarchy) {
			Time.timeScale = 1;
			AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource> ();
			foreach (var audioSource in audioSourceObjects) {
				audioSource.mute = false; // unmute the audio
			}
			TimeRewardRewardedVideo.SetActive (false);
			TimeCheckRewardedVideo = false;
		} else if (HealthRewardRewardedVideo.activeInHierarchy) { 
			Time.timeScale = 1;
			AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource> ();
			foreach (var audioSource in audioSourceObjects) {
				audioSource.mute = false; // unmute the audio
			}
			HealthRewardRewardedVideo.SetActive (false);
			HealthCheckRewardedVideo = false;
		}
	
	}
	public void SettingsBtn()
	{
		settingsPanel.SetActive (true);
		Time.timeScale = 0;
	}
	/// <summary>
	/// Controller indices passed to ChangeController are tilt 1, steering 2 and arrow buttons 0;
	/// each choice also closes settings and resumes.
	/// </summary>
	public void tilt()
	{
		Time.timeScale = 1;
		rccMobileButtonsScript.ChangeController (1);
		settingsPanel.SetActive (false);
	}
	public void steering()
	{
		Time.timeScale = 1;
		rccMobileButtonsScript.ChangeController (2);
		settingsPanel.SetActive (false);
	}
	public void arrowbuttons()
	{
		Time.timeScale = 1;
		rccMobileButtonsScript.ChangeController (0);
		settingsPanel.SetActive (false);
	}
	/// <summary>
	/// The first tutorial panel appears after 2 seconds; the later ones wait 3 seconds each and are
	/// started from OKButton.
	/// </summary>
	public IEnumerator DemoRaceRoutine()
	{
		yield return new WaitForSeconds (2);
		RaceDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoBrakeRoutine()
	{
		yield return new WaitForSeconds (3);
		BrakeDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoMovementRoutine()
	{
		yield return new WaitForSeconds (3);
		MovementDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoNitroRoutine()
	{
		yield return new WaitForSeconds (3);
		NitroDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoNitroStatusRoutine()
	{
		yield return new WaitForSeconds (3);
		NitroStatusDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoSettingRoutine()
	{
		yield return new WaitForSeconds (3);
		SettingDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemoTimeRoutine()
	{
		yield return new WaitForSeconds (3);
		TimeDemo.SetActive (true);
		Time.timeScale = 0;
	}
	public IEnumerator DemopauseRoutine()
	{
		yield return new WaitForSeconds (3);
		pauseDemo.SetActive (true);
		Time.timeScale = 0;
	}
	/// <summary>
	/// Resumes time, hides the one visible tutorial panel and schedules the next, in the order
	/// race, brake, movement, nitro, nitro status, setting, time, pause. The pause panel ends the
	/// chain. The waits run only because timeScale is set to 1 first.
	/// </summary>
	public void OKButton()
	{
		Time.timeScale = 1;
		if (RaceDemo.activeInHierarchy) {
		
			// Written on the first step, so later races skip the tutorial even if it is left
			// unfinished.
			PlayerPrefs.SetInt ("demo", 1);
			RaceDemo.SetActive (false);
			StartCoroutine(DemoBrakeRoutine());
		} 
		else if (BrakeDemo.activeInHierarchy) 
		{
			BrakeDemo.SetActive (false);
			StartCoroutine(DemoMovementRoutine());
		}
		else if (MovementDemo.activeInHierarchy) 
		{
			MovementDemo.SetActive (false);
			StartCoroutine (DemoNitroRoutine ());
		}
		else if (NitroDemo.activeInHierarchy) 
		{
			NitroDemo.SetActive (false);
			StartCoroutine(DemoNitroStatusRoutine());
		}
		else if (NitroStatusDemo.activeInHierarchy) 
		{
			NitroStatusDemo.SetActive (false);
			StartCoroutine(DemoSettingRoutine());
		}
		else if (SettingDemo.activeInHierarchy) 
		{
			SettingDemo.SetActive (false);
			StartCoroutine(DemoTimeRoutine());
		}
		else if (TimeDemo.activeInHierarchy) 
		{
			TimeDemo.SetActive (false);
			StartCoroutine(DemopauseRoutine());
		}
		else if (pauseDemo.activeInHierarchy) 
		{
			pauseDemo.SetActive (false);
		}
	}
}
