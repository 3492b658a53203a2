/*
 * Runs the welcome screen and the loading progress shown while a level streams in. Awake turns
 * TelneRenSettings.FullScreen on and rewrites the GA build string. Start normally waits for a
 * button, but when the static autoLoadUber is set it switches to story mode, picks the next level
 * and runs Play. Play streams UberGame to 90 percent, steps the label toward 99 while the level
 * loads additively, and waits for a ShowHUDEvent to set isReadyToPlay before showing 100 and
 * destroying itself. The login path streams LandingScreen and loads it in place of the current
 * scene, and Update runs the background crossfade and keeps the fullscreen checkbox in step with
 * the screen.
 */
using System;
using UnityEngine;
using System.Collections;

public class WelcomeUI : MonoBehaviour
{
	public GameObject playButton;
	public GameObject loginButton;
	public GameObject fullScreenButton;
	public GameObject haveAnAccount;
	public GameObject loadingCog;
	public UILabel loadingLabel;
	public UIPopupList TestGroupPopup;
	public GameObject audioListener;
	public UIPanel initialBackground;
	public UIPanel uberLoadingBackground;
	
	public GameObject webLinks;

	public static bool autoLoadUber = false;
	AsyncOperation asynchCache;
	private bool isReadyToPlay;
	private float checkEscTime;
	private UICheckbox fullScreenCheckbox;
	private bool isCrossfading;
	private float startCrossfadeTime;
	public float uberCrossfadeTime = 0.5f;
	public float approxLevelPostloadTime = 4;

	public void Awake()
	{
		TelneRenSettings.FullScreen = true;
		fullScreenCheckbox = fullScreenButton.GetComponentInChildren<UICheckbox>();
		AdjustGABuildString();
	}
	
	void Start()
	{
		// GA_Queue is deactivated when the web player runs from one of the listed host prefixes.
		if( Application.isWebPlayer &&
			( Application.absoluteURL.StartsWith("http://game.example/")
			||Application.absoluteURL.StartsWith("https://game.example/")
			||Application.absoluteURL.StartsWith("http://127.0.0.1")
			))
			GA_Queue.SetActive(false);
		
		SetActiveLoadingDisplay(false);
		
		GA.API.Design.NewEvent("screen:welcome");
		
		if (autoLoadUber == false) // today's path (normal)
			return;	

		// begin espresso path (short cut play)
		TelneRenMain.gameMode = GameMode.Story;
		// The flag is cleared so the shortcut runs only once each time it is set.
		autoLoadUber = false;
		NGUITools.SetActive(initialBackground.gameObject, false);
		HideButtons();
		uberLoadingBackground.gameObject.SetActive(true);
		SetActiveLoadingDisplay(true);
		TelneRenMain.SetNextLevel("Uber Level", "Uber Level Scenario");
		StartCoroutine(Play());
	}
	
	void StartCrossfade()
	{
		uberLoadingBackground.gameObject.SetActive(true);
		uberLoadingBackground.alpha = 0;
		isCrossfading = true;
		startCrossfadeTime = Time.time;
	}
	
	void OnClickPlayDemo()
	{
		GA.API.Design.NewEvent("welcome:button:login");
		HideButtons();
		SetActiveLoadingDisplay(true);
		StartCoroutine("Login");
	}

	void HideButtons()
	{
		playButton.SetActive(false);
		webLinks.SetActive(false);
	}
	
	void SetActiveLoadingDisplay(bool active)
	{
		loadingCog.SetActive(active);
		NGUITools.SetActive(loadingLabel.gameObject, active);
	}

	private IEnumerator Play()
	{
		// Streaming progress fills only 0 to 90 percent, leaving the rest for the additive load.
		yield return StartCoroutine(BackgroundStreamDisplay("UberGame", 90.0f));
		
		// Waits until Update has finished any running crossfade.
		while(isCrossfading)
			yield return null;
		
		// With approxLevelPostloadTime 4 this steps from 90 to 99 in nine steps, about 0.44
		// seconds apart.
		StartCoroutine(RollUpLevelLoaderDisplay(approxLevelPostloadTime, 90.0f, 99.0f));
		
		//destroy the audio listener so we don't get 2 and thus a warning message
		DestroyImmediate(audioListener);
		// Loaded additively, so this object survives the load until Play destroys it below.
		Application.LoadLevelAdditiveAsync("UberGame");

		if (HUD.Instance != null)
		{
			HUD.Instance.gameObject.SetActive(false);
			EventManager.Instance.SendEvent(new BlockEngineUpdateEvent());
	    }
		// Set by OnShowInterstitial when a ShowHUDEvent arrives.
		while (isReadyToPlay != true)
			yield return null;

		// so we don't pop on the screen when done and indicate it is totally loaded
		SetLoadingPercent(100.0f);
		yield return new WaitForSeconds(0.2f);
		GA.API.Design.NewEvent("welcome:button:play:level_loaded");
		Destroy(gameObject);
	}
	
	IEnumerator RollUpLevelLoaderDisplay(float timeToRoll, float startPercent, float endPercent)
	{
		float currentPercent = startPercent;
		float timeBetweenPercent = timeToRoll / (endPercent-startPercent);
		// The do-while displays startPercent at least once and stops early as soon as the level
		// reports ready.
		do
		{
			SetLoadingPercent(currentPercent);
			currentPercent += 1.0f;
			yield return new WaitForSeconds(timeBetweenPercent);
		}while(isReadyToPlay == false && currentPercent < endPercent);
	}
	
	IEnumerator Login()
	{	
		yield return StartCoroutine(BackgroundStreamDisplay("LandingScreen", 100.0f));
		
		//destroy the audio listener so we don't get 2 and thus a warning message
		DestroyImmediate(audioListener);
		Application.LoadLevelAsync("LandingScreen");
	}

	IEnumerator BackgroundStreamDisplay(string levelToCheck, float maxPercentToDisplay)
	{
		Application.backgroundLoadingPriority = ThreadPriority.High;
		SetLoadingPercent(0.0f);
		while(Application.CanStreamedLevelBeLoaded(levelToCheck) == false)
		{
			// Stream progress runs 0 to 1 and is scaled; 0.5 with a maximum of 90 shows 45.
			float percent = Application.GetStreamProgressForLevel(levelToCheck) * maxPercentToDisplay;
			SetLoadingPercent(percent);
			yield return null;
		}
		SetLoadingPercent(maxPercentToDisplay);
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}

	private void SetLoadingPercent(float percent)
	{
		// F0 rounds to a whole number, so 44.6 displays as 45.
		loadingLabel.text = "Loading... " + percent.ToString("F0") + "%";
	}

	private void OnEnable()
	{
		EventManager.Instance.AddListener<ShowHUDEvent>(OnShowInterstitial);
	}

	private void OnDisable()
	{
		EventManager.Instance.RemoveListener<ShowHUDEvent>(OnShowInterstitial);
	}

	private void OnShowInterstitial(ShowHUDEvent evt)
	{
		isReadyToPlay = true;
	}

	private void Update()
	{
		if(isCrossfading == true)
		{
			// fadeProgress runs from 0 to past 1 over uberCrossfadeTime, fading one panel out while the
			// other fades in.
			float fadeProgress = (Time.time - startCrossfadeTime) / uberCrossfadeTime;
			initialBackground.alpha = 1.0f - fadeProgress;
			uberLoadingBackground.alpha = fadeProgress;
			
			// Once past 1 the fade ends and the initial panel is deactivated.
			if(fadeProgress > 1.0f)
			{
				isCrossfading = false;
				initialBackground.gameObject.SetActive(false);
			}
		}

		// The checkbox check is skipped while the setting is full screen, which Awake turns on.
		if (TelneRenSettings.FullScreen)
	        return;

		if(Time.realtimeSinceStartup < checkEscTime)
			return;
		
		checkEscTime = Time.realtimeSinceStartup + 0.25f; // only check 4x a second
		// When the real screen mode differs from the checkbox, the checkbox is set to match.
		if(Screen.fullScreen != fullScreenCheckbox.isChecked)
		{
			GA.API.Design.NewEvent("welcome:esc_fullscreen");
			fullScreenCheckbox.isChecked = Screen.fullScreen;
		}
	}

	public void OnClickTerms(GameObject button)
	{
		if (button.name == "Terms")
			GA.API.Design.NewEvent("button:link:terms");
	}

	
	void ToggleFullScreen()
	{
		TelneRenSettings.ToggleFullScreen(fullScreenCheckbox.isChecked);
		GA.API.Design.NewEvent("welcome:fullscreen:"+fullScreenCheckbox.isChecked);
	}

	IEnumerator GotoLevel(string levelName)
	{	
		Application.backgroundLoadingPriority = ThreadPriority.High;
		// Waits for the level to finish streaming, then loads it in place of the current scene.
		while (!Application.CanStreamedLevelBeLoaded(levelName))
		{
			int percent = (int)(Application.GetStreamProgressForLevel(levelName) * 100.0f);
		    yield return null;
		}
		
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		Application.LoadLevel(levelName);
	}
	
	private void AdjustGABuildString(string appendStr = "")
	{
		// Keeps the text before the first underscore and appends _WEB plus appendStr, so 1.2_ABC
		// becomes 1.2_WEB; with no underscore the whole string is kept.
		string[] buildParts = GA.SettingsGA.Build.Split('_');
		string buildBase = buildParts[0];
		
		GA.SettingsGA.Build = buildBase + "_WEB";
		GA.SettingsGA.Build += appendStr;
		Debug.Log(string.Format("buildBase = {0}, GA.SettingsGA.Build = {1}, platform = {2}, OS = {3}",
			buildBase, GA.SettingsGA.Build, Application.platform, SystemInfo.operatingSystem) );
	}
}
