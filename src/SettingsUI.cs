/*
 * Runs the settings panel. Awake maps the stored quality to one of three checkboxes and applies
 * it, and Start sets the music, sound, full-screen and movie-mode switches from current state.
 * While the panel is enabled, Update polls full-screen state every 0.25 seconds, and enabling or
 * disabling the panel pauses or resumes the music. The toggle callbacks write the new state back,
 * and the quit and restart handlers choose the next level from squad and chapter state.
 */
using UnityEngine;

public class SettingsUI : MonoBehaviour
{
	public GameObject credits;
	public GameObject musicStrike;
	public GameObject soundEffectsStrike;

	public UIToggleSwitch musicToggle;
	public UIToggleSwitch soundEffectToggle;
	public UIToggleSwitch fullScreenToggle;
	public UIToggleSwitch movieModeToggle;
	public UICheckbox[] qualitySettings;
	public GameObject[] disableOnMobile;

	public GameObject soundSettings;

	public UILabel adventureModeDescription;

	/// <summary>
	/// Real time at which Update next checks full-screen state.
	/// </summary>
	private float nextTime;

	/// <summary>
	/// Set by OnEnable and OnDisable; Update does nothing while it is false.
	/// </summary>
	private bool isEnabled;
	
	private void Awake()
	{
		int qual = TelneRenSettings.Quality;
		// Only 0 and 5 are kept as stored. Any other value selects the middle box and is forced to
		// 3, so a stored 2 is applied as 3.
		if (qual == 5)
		{
			qualitySettings[2].startsChecked = true;
		}
		else if (qual == 0)
		{
			qualitySettings[0].startsChecked = true;
		}
		else
		{
			qualitySettings[1].startsChecked = true;
			qual = 3;
		}
		QualitySettings.SetQualityLevel(qual);
		isEnabled = false;
	}

	// Use this for initialization
	private void Start()
	{
		//displays the toggle switches
		musicToggle.Initialize(!TelneRenMain.MusicPlayer.mute);
		musicStrike.SetActive(TelneRenMain.MusicPlayer.mute);

		soundEffectToggle.Initialize(AudioListener.volume != 0);
		soundEffectsStrike.SetActive(AudioListener.volume == 0);

		fullScreenToggle.Initialize(TelneRenSettings.FullScreen);

		// Movie mode is locked off on LevelSelect and in Story mode. Otherwise a FollowUnitCamera
		// in the scene decides it from ShouldDriftBack, and without one the saved MovieMode is
		// used.
		if (Application.loadedLevelName == "LevelSelect" ||
			TelneRenMain.gameMode == GameMode.Story)
		{
			movieModeToggle.SetEnabled(false);
			movieModeToggle.Initialize(false);
		}
		else
		{
			FollowUnitCamera follow = FindObjectOfType(typeof(FollowUnitCamera)) as FollowUnitCamera;
			if (follow || TelneRenMain.gameMode == GameMode.Story)
			{
				movieModeToggle.Initialize(!follow.ShouldDriftBack);
			}
			else
			{
				movieModeToggle.Initialize(TelneRenSettings.MovieMode);
			}
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (!isEnabled) {
			return;
		}

		// realtimeSinceStartup is unaffected by Time.timeScale, so the 0.25 s polling pace holds
		// when the game is slowed or paused.
		if (Time.realtimeSinceStartup >= nextTime) {
			nextTime = Time.realtimeSinceStartup + 0.25f;

			// A difference between the screen and the saved setting is recorded first; then both
			// the toggle and the setting are made to match the screen.
			if (Screen.fullScreen != TelneRenSettings.FullScreen) {
#warning Design event {settings, esc_fullscreen, Level|MainMenu, 0}
GA.API.Design.NewEvent("esc_fullscreen");
			}

			fullScreenToggle.Initialize(Screen.fullScreen);
			TelneRenSettings.FullScreen = Screen.fullScreen;
		}
	}


	private void OnEnable() {
		isEnabled = true;
#warning Design event {settings, show_settings, Level|MainMenu, 0}
		GA.API.Design.NewEvent("show_settings:" + isEnabled);
		TelneRenMain.MusicPlayer.Pause();
	}

	private void OnDisable() {
		isEnabled = false;
#warning Design event {settings, show_settings, Level|MainMenu, 0}
		GA.API.Design.NewEvent("show_settings:" + isEnabled);
		TelneRenMain.MusicPlayer.Unpause();
	}

	// callbacks triggered when the settings are toggled.
	public void OnMusicToggle(bool on)
	{
		musicStrike.SetActive(!on);
		TelneRenMain.MusicPlayer.mute = !on;
#warning Design event {settings, button:toggle_music, Level|MainMenu, 1}
		GA.API.Design.NewEvent("button:toggle_music:" + on);
	}

	public void OnSoundEffectsToggle(bool on)
	{
		soundEffectsStrike.SetActive(!on);
#warning Design event {settings, button:toggle_sound_effects, Level|MainMenu, 1}
		GA.API.Design.NewEvent("button:settings:toggle_sound_effects:" + on);

		// Both volumes are set together; Start later reads AudioListener.volume back to place the
		// switch.
		if (on)
		{
			AudioListener.volume = 1f;
			NGUITools.soundVolume = 1f;
		}
		else
		{
			AudioListener.volume = 0f;
			NGUITools.soundVolume = 0f;
		}
	}

	public void OnFullScreenToggle(bool on)
	{
		TelneRenSettings.ToggleFullScreen(on);
#warning Design event {settings, button:toggle_full_screen, Level|MainMenu, 1}
		GA.API.Design.NewEvent("button:settings:toggle_full_screen:" + on);
	}

	public void OnMovieModeToggle(bool on)
	{
		TelneRenSettings.MovieMode = on;
#warning Design event {settings, button:toggle_movie_mode, Level|MainMenu, 1}
		GA.API.Design.NewEvent("button:settings:toggle_movie_mode:" + on);
	}

	/// <summary>
	/// Matches the pressed button's name against the checkbox names: the first gives level 0, the
	/// second 3, and anything else 5. The level actually set is then read back and saved.
	/// </summary>
	public void ChangeQuality(GameObject button)
	{
		if (button.name == qualitySettings[0].name)
		{
			QualitySettings.SetQualityLevel(0);
		}
		else if (button.name == qualitySettings[1].name)
		{
			QualitySettings.SetQualityLevel(3);
		}
		else
		{
			QualitySettings.SetQualityLevel(5);
		}
		TelneRenSettings.Quality = QualitySettings.GetQualityLevel();
#warning Design event {settings, button:toggle_quality, Level|MainMenu, 1}
		GA.API.Design.NewEvent("button:toggle_quality:" + button.name);
	}

	public void OnClickQuitButton()
	{
		// back to campaign screen
#warning Design event {settings, button:settings:quit, Level|UberChallenge_esc_cancel, 0}
		GA.API.Design.NewEvent("button:settings:quit");
		TelneRenMain.MusicPlayer.SwitchMusic((int)MusicPlayer.MusicIndex.mapScreenLoop);
		// With a squad loaded, quitting returns to LevelSelect; otherwise the Uber stats are
		// updated and UberEnd loads.
		if (TelneRenState.Instance.IsSquadLoaded)
		{
			Application.LoadLevel("LevelSelect");
		}
		else
		{
			TelneRenUber.Instance.UpdateSavedStats(false);
			Application.LoadLevel("UberEnd");
		}
	}

	private void OnClickRestart()
	{
		// The current level is queued again first. A chapter id above 0 reloads through LevelLoad;
		// 0 or below takes the Uber path, saving stats before UberGame loads.
		TelneRenMain.SetNextLevel(TelneRenMain.CurrentLevel.mapName, TelneRenMain.CurrentLevel.scenarioName);

		if (TelneRenMain.CurrentLevel.chapterID > 0)
		{
#warning Design event {settings, button:restart, Level, 0}
			GA.API.Design.NewEvent("button:settings:restart");
			Application.LoadLevel("LevelLoad");
		}
		else
		{
#warning Design event {settings, button:restart:uber, UberChallenge, 0}
			GA.API.Design.NewEvent("button:settings:restart:uber");

			TelneRenUber.Instance.UpdateSavedStats(false);
			Application.LoadLevel("UberGame");
		}

	}

	//when credits is clicked on, a credit page is shown
	private void OnCreditsClick()
	{
#warning Design event {settings, button:credits, Level|MainMenu, 0}
		GA.API.Design.NewEvent("button:settings:credits");
		GameObject credit = NGUITools.AddChild(this.gameObject, credits);

		//make sure credits are in front of the other objects
		credit.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z - 30);
	}

	public void OnCloseSettings(GameObject obj)
	{
#warning Design event {settings, close_settings, Level|LevelSelection|MainMenu, 0}
		GA.API.Design.NewEvent("button:settings:close_settings");
	}
}
