/*
 * Keeps display and playback settings in static fields. Awake loads movie mode and quality from
 * PlayerPrefs, applies the quality level, and records the starting resolution so that
 * ToggleFullScreen can return to it in a window. Turning full screen on picks the listed
 * resolution closest to 1024x768, judged first by aspect ratio and then by total size.
 */
using UnityEngine;

public class TelneRenSettings : MonoBehaviour {
	
	private static Resolution originalResolution;
	
	private static bool fullScreen;
	private static bool movieMode;
	private static bool soundEffects;
	private static bool music;
	private static int quality;

	private static TelneRenSettings instance;
	// Returns the current TelneRenSettings instance.
	public static TelneRenSettings Instance
	{
		get
		{
			GameObject telneRenSettings = GameObject.Find("TelneRenSettings");
			if (telneRenSettings == null)
			{
				telneRenSettings = new GameObject("TelneRenSettings", typeof(TelneRenSettings));
				return telneRenSettings.GetComponent<TelneRenSettings>();
			}
			else
			{
				return telneRenSettings.GetComponent<TelneRenSettings>();
			}
		}
	}
	
	public static bool FullScreen {
		get {
			return fullScreen;
		}
		set
		{
			fullScreen = Screen.fullScreen;
		}
	}
	
	public static bool MovieMode {
		get {
			return movieMode;
		}
		set
		{
			// Work happens only when the value changes: the new value is saved and the follow
			// camera's drift mode is set to its opposite, so movie mode turns drift off.
			if (movieMode != value)
			{
				movieMode = value;
				PlayerPrefs.SetInt("MovieMode", value ? 1 : 0);
				
				FollowUnitCamera followCam = FindObjectOfType(typeof(FollowUnitCamera)) as FollowUnitCamera;
				if (followCam != null)
				{
					followCam.SetCameraDriftMode(!value);
				}
			}
		}
	}
	
	public static int Quality {
		get {
			return quality;
		}
		set
		{
			quality = value;
			// The value is persisted under Quality, and Awake reads it back and applies it.
			PlayerPrefs.SetInt("Quality", quality);
		}
	}

	public static void ToggleFullScreen(bool on)
	{
		if(on)
		{
			SetFullscreen();
		}
		else
		{
			Screen.SetResolution(originalResolution.width, originalResolution.height, false);
		}
	}

	private void Awake()
	{
		originalResolution = Screen.currentResolution;
		// PlayerPrefs.GetInt returns 0 for a missing key, so a first run starts with movie mode
		// off and quality level 0.
		movieMode			= (PlayerPrefs.GetInt("MovieMode") == 1) ? true : false;
		quality				= PlayerPrefs.GetInt("Quality");
		QualitySettings.SetQualityLevel(quality);
	}
	
	private static void SetFullscreen()
	{
		Resolution[] resolutions = Screen.resolutions;
		Resolution bestResolution = new Resolution();
		float bestAspectRatioDiff = 9999;
		int bestSumDiff = 9999;
		int desiredWidth = 1024;
		int desiredHeight = 768;
		float desiredAspectRatio = (float)desiredWidth / desiredHeight;
		int desiredSum = desiredWidth + desiredHeight;

		foreach(Resolution res in resolutions)
		{
			float ratio = (float)res.width / res.height;
			float aspectRatioDiff = Mathf.Abs(desiredAspectRatio - ratio);
			// A candidate must match the aspect ratio at least as well as the best so far and also
			// be closer in width plus height. A listed 1024x768 scores 0 on both measures, so no
			// later entry can replace it.
			if(aspectRatioDiff <= bestAspectRatioDiff)
			{
				int sumDiff = Mathf.Abs(desiredSum - (res.width + res.height));
				if(sumDiff < bestSumDiff)
				{
					bestResolution = res;
					bestSumDiff = sumDiff;
					bestAspectRatioDiff = aspectRatioDiff;
				}
			}
		}
		
		// With no resolutions listed, bestResolution keeps its default width and height.
		Screen.SetResolution(bestResolution.width, bestResolution.height, true);
	}
}
