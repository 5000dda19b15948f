/*
 * Drives the main menu scene. Button handlers switch among the main menu, garage, mode, level
 * selection, price and quit panels, while Escape and BackButton step back one level. PlayerPrefs
 * carry state between scenes: Sound 0 or 1 sets muting, coins is shown every frame, and each level
 * button stores an index in unlocklevel before loading the GP scene, whose GameManagerGP.Start
 * reads it. Most handlers play the click clip first, and the back and level buttons also show ads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using ChartboostSDK;
public class GameManagerMM : MonoBehaviour {
	public AudioSource Asource;
	public AudioClip Aclip;
	public GameObject MainMenuPanel;
	public GameObject GaragePanel;
	public GameObject LevelSelectionPanel;
	public GameObject QuitPanel;
	public GameObject ModePanel;
	public GameObject notEnoughPricePanel;
	public GameObject sound;
	public Sprite soundOn;
	public Sprite soundOff;
	public GameObject Players;
	public Text CoinText1;
	public GameObject loadingScreen;
	/// <summary>
	/// Applies the saved sound choice to every current AudioSource. A pref value other than 0 or 1
	/// leaves them unchanged.
	/// </summary>
	void Start () {
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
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
	}
	/// <summary>
	/// Re-reads coins every frame, so any change to the pref shows at once. Escape only swaps
	/// between the main menu and the quit panel and does nothing on other panels.
	/// </summary>
	void LateUpdate()
	{
		CoinText1.text = string.Empty +  PlayerPrefs.GetInt("coins",0);
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (MainMenuPanel.activeInHierarchy) 
			{
				QuitPanel.SetActive (true);
				MainMenuPanel.SetActive (false);
			}
			else if(QuitPanel.activeInHierarchy)
			{
				MainMenuPanel.SetActive (true);
				QuitPanel.SetActive (false);
			}			
		}
	}
	/// <summary>
	/// Flips Sound between 0 (on) and 1 (muted), applies it to every current AudioSource and swaps
	/// the icon to match.
	/// </summary>
	public void SoundOnOff()
	{
		AudioSource[] audioSourceObjects = FindObjectsOfType<AudioSource>();
		if (PlayerPrefs.GetInt ("Sound", 0) == 0) {
			PlayerPrefs.SetInt ("Sound", 1);
			foreach (var audioSource in audioSourceObjects) {
				audioSource.mute = true; // mute the audio 
			}
			sound.GetComponent <Image> ().sprite = soundOff;
		} else if (PlayerPrefs.GetInt ("Sound", 0) == 1) {
			PlayerPrefs.SetInt ("Sound", 0);
			foreach (var audioSource in audioSourceObjects) {
				audioSource.mute = false;// unmute the audio
			}
			sound.GetComponent <Image> ().sprite = soundOn;
		}

	}
	public void playButton()
	{
		Asource.PlayOneShot (Aclip);
		GaragePanel.SetActive (true);
		MainMenuPanel.SetActive (false);
	}
	/// <summary>
	/// Opens an external store listing after the click sound.
	/// </summary>
	public void RateUs()
	{
		Asource.PlayOneShot (Aclip);
		Application.OpenURL("https://play.google.com/store/apps/developer?id=com.SampleStudio.Extream.Stunt.Car.Mega.Ramps");
	}
	public void QuitButton()
	{
		Asource.PlayOneShot (Aclip);
		QuitPanel.SetActive (true);
		MainMenuPanel.SetActive (false);
	}
	public void moreGames()
	{
		Asource.PlayOneShot (Aclip);
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Studio");
	}
	public void QuitYes()
	{
		Asource.PlayOneShot (Aclip);
		Application.Quit ();
	}
	public void QuitNo()
	{
		Asource.PlayOneShot (Aclip);
		QuitPanel.SetActive (false);
		MainMenuPanel.SetActive (true);
	}
	/// <summary>
	/// Checks in order level selection to mode, garage to main menu, mode to garage, and price
	/// panel to garage. Only the first match is closed, and the ad is shown even when none matched.
	/// </summary>
	public void BackButton()
	{
		Asource.PlayOneShot (Aclip);
		if (LevelSelectionPanel.activeInHierarchy) 
		{
			ModePanel.SetActive (true);
			LevelSelectionPanel.SetActive (false);
		} else if (GaragePanel.activeInHierarchy) {
			MainMenuPanel.SetActive (true);
			GaragePanel.SetActive (false);
		} else if (ModePanel.activeInHierarchy) {
			ModePanel.SetActive (false);
			GaragePanel.SetActive (true);
		}
		else if (notEnoughPricePanel.activeInHierarchy) {
			GaragePanel.SetActive(true);
			notEnoughPricePanel.SetActive(false);
		}
		Advertisement.Show ();
	}
	/// <summary>
	/// Level1 to Level10 store unlocklevel 0 to 9. The interstitial is shown, then
	/// cacheInterstitial fetches another for the next level button.
	/// </summary>
	public void Level1()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 0);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level2()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 1);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level3()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 2);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level4()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 3);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level5()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 4);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level6()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 5);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level7()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 6);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level8()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 7);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level9()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 8);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void Level10()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 9);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	/// <summary>
	/// Index 10 selects GameManagerGP's free mode, with the coin counter and no visible timer.
	/// </summary>
	public void FreeMode()
	{
		Asource.PlayOneShot (Aclip);
		loadingScreen.SetActive(true);
		PlayerPrefs.SetInt("unlocklevel", 10);
		SceneManager.LoadScene ("GP");
		Chartboost.showInterstitial (CBLocation.Default);
		Chartboost.cacheInterstitial (CBLocation.Default);
	}
	public void ChallengeMode()
	{
		Asource.PlayOneShot (Aclip);
		LevelSelectionPanel.SetActive (true);
		ModePanel.SetActive (false);
	}
	/// <summary>
	/// Adds 1000 coins, then reloads the current scene, which returns every panel to its scene
	/// default.
	/// </summary>
	public void MyCoinsGet()
	{
		PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins",0)+1000);
		Application.LoadLevel(Application.loadedLevel);
	}
	/// <summary>
	/// Same as GameManagerGP.My_levelsGet, except that no loading screen is shown.
	/// </summary>
	public void My_levelsGet()
	{
		Time.timeScale = 1;
		PlayerPrefs.SetInt("unlock",PlayerPrefs.GetInt("unlock",0)+1);
		PlayerPrefs.SetInt("level", 1);
		SceneManager.LoadScene("MainMenu");
	}
	/// <summary>
	/// Deletes every saved pref, so sound, coins, car, level, unlock and demo all read as 0 again,
	/// which means sound on and the tutorial shown.
	/// </summary>
	public void playerprefsdelete()
	{
		PlayerPrefs.DeleteAll ();
	}
}
