/*
 * Keeps the pause menu controls in step with game settings. On wake it sets the mute and quality
 * checkboxes from the current state. While enabled, it pauses the music and polls the full-screen
 * state every quarter second of real time. Its click handlers quit to level select or map the
 * three quality checkboxes to levels 0, 3 and 5.
 */
using UnityEngine;

/// <summary>
/// Controls the behavior of the pause menu. 
/// </summary>
public class HUDPauseMenu : MonoBehaviour
{
	public UICheckbox muteMusicCheckbox;
	public UICheckbox muteSoundCheckbox;
	public UICheckbox[] qualitySettings;
	public UICheckbox fullScreenCheckbox;

	private MusicPlayer musicPlayer;
	private bool isEnabled;
	/// <summary>
	/// Real-time deadline for the next full-screen poll. Real time is used because time-scaled time
	/// stands still while the time scale is zero.
	/// </summary>
	private float nextTime;
	
	private void Awake()
	{
		musicPlayer = FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;
		muteSoundCheckbox.startsChecked = NGUITools.soundVolume == 0;
		muteMusicCheckbox.startsChecked = musicPlayer.mute;
		
		// Quality level
		int currQuality = QualitySettings.GetQualityLevel();
		if(currQuality == 5)
		{
			qualitySettings[2].startsChecked = true;
		}
		else if (currQuality == 0)
		{
			qualitySettings[0].startsChecked = true;
		}
		else 
		{
			qualitySettings[1].startsChecked = true;
			
			// Use the middle level, as currQuality may be a level that is not an option in the Pause Menu
			currQuality = 3;
		}
		// Any level other than 0 or 5 is applied as 3, so the game matches the checked middle box;
		// for example, level 2 becomes 3.
		QualitySettings.SetQualityLevel(currQuality, true);
		
		isEnabled = false;
	}
	
	private void Update()
	{
		if (!isEnabled)
		{
			return;
		}
		
		if (Time.realtimeSinceStartup >= nextTime)
		{
			nextTime = Time.realtimeSinceStartup + 0.25f;
			UpdateFullScreenCheckBox();
		}
	}

	private void OnEnable()
	{
		isEnabled = true;
		if (musicPlayer != null)
		{
			musicPlayer.Pause();
		}
		
		UpdateFullScreenCheckBox();
	}
	
	private void OnDisable()
	{
		isEnabled = false;
		if (musicPlayer != null)
		{
			musicPlayer.Unpause();
		}
	}

	private void UpdateFullScreenCheckBox()
	{
		if (Screen.fullScreen)
		{
			fullScreenCheckbox.isChecked = true;
		}
		else
		{
			fullScreenCheckbox.isChecked = false;
		}
	}

	public void OnClickQuitButton()
	{
		if (musicPlayer)
		{
			musicPlayer.SwitchMusic(2);
		}

		TelneRenMain.ResetProgress();

		Application.LoadLevel("LevelSelect");
	}
	
	public void ChangeQuality(GameObject button)
	{
		if (button.name == qualitySettings[0].name)
		{
			QualitySettings.SetQualityLevel(0, true);
		}
		else if (button.name == qualitySettings[1].name)
		{
			QualitySettings.SetQualityLevel(3, true);
		}
		else
		{
			QualitySettings.SetQualityLevel(5, true);
		}
	}
}
