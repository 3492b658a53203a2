/*
 * Plays a movie downloaded through WWW onto a UITexture, with play, pause, resume and replay
 * buttons. Setup pauses the game music, blocks the play button's collider until the movie is
 * ready, and hands the movie's audio clip to the AudioSource. Play waits for readiness before
 * starting texture and audio together. Update treats audio that has stopped after play, while not
 * paused, as the end, and then resets the buttons, notifies an optional receiver by SendMessage,
 * and destroys or hides the player. OnDestroy lowers background loading priority again and
 * disposes the download.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class VideoPlayer : MonoBehaviour 
{
	public UITexture movie;
	public GameObject playButton;
	public GameObject pauseButton;
	public GameObject pausedPlayButton;
	public GameObject replayButton;
	public Spin loadingSpinner;
	
	public string movieURL = "http://cdn.videos.example/cds/www/videos/CH2Trailer.ogg";
	public bool destroyFinish = false;
	public bool disableOnFinish = true;
	public bool autoPlay = false;
	
	MovieTexture movieTexture;
	
	public GameObject onFinishReciever;
	public string onFinishMethod;
	
	public GameObject onPauseReciever;
	public string onPauseMethod;

	WWW www;
	Texture upSellImage;
	bool pressedPlay = false;
	bool paused = false;
	public bool Paused
	{
		get { return paused; }
	}
	
	void Awake()
	{
		// Loading priority is raised here for the download and lowered back in OnDestroy.
		Application.backgroundLoadingPriority = ThreadPriority.High;
		AudioDefaults.SetAudioSourceDefault(audio, AudioDefaults.SoundEffectDefault.UI);
	}
	
	void Start()
	{
		GA.API.Design.NewEvent("screen:video_player");
		StartCoroutine(Setup());
	}
	
	/// <summary>
	/// Setup restarts only for autoplay players; otherwise the new URL is used only if Setup has
	/// not yet run from Start.
	/// </summary>
	public void SetURL(string URL)
	{
		movieURL = URL;
		if(autoPlay)
			StartCoroutine(Setup());
	}
	
	IEnumerator Setup()
	{	
		if(TelneRenMain.MusicPlayer != null)
			TelneRenMain.MusicPlayer.Pause();
		
		if(loadingSpinner != null)
			loadingSpinner.rotationsPerSecond.y = 0.1f;
		
		NGUITools.SetActive(pauseButton, false);
		NGUITools.SetActive(replayButton, false);
		NGUITools.SetActive(pausedPlayButton, false);
		
		// The play button shows only when autoplay is off.
		NGUITools.SetActive(playButton, (autoPlay?false:true));
		
		upSellImage = movie.mainTexture;

		www = new WWW(movieURL);
		movieTexture = www.movie;
		
		// The collider is disabled so play cannot be clicked until the movie is ready; it is
		// re-enabled after the wait below.
		playButton.GetComponent<BoxCollider>().enabled = false;
		
		//YIELD WHILE LOADING
		while(movieTexture.isReadyToPlay == false)
			yield return null;
		
		if(loadingSpinner != null)
			loadingSpinner.gameObject.SetActive(false);

		playButton.GetComponent<BoxCollider>().enabled = true;
		audio.clip = movieTexture.audioClip;

		if(autoPlay)
			OnClickPlay();
	}
	
	
	public void OnClickPlay()
	{
		GA.API.Design.NewEvent("video:button:play:" + movieURL);
		movie.gameObject.SetActive(true);
		paused = false;
		
		NGUITools.SetActive(playButton, false);
		NGUITools.SetActive(pausedPlayButton, false);
		
		NGUITools.SetActive(pauseButton, true);
		NGUITools.SetActive(replayButton, true);
		StartCoroutine(Play());		
	}
	
	public void OnClickPause()
	{
		GA.API.Design.NewEvent("video:button:pause:" + movieURL);
		// Acts as a toggle: resuming restarts Play, pausing also notifies the pause receiver, and
		// paused is flipped afterwards to match.
		if(paused == true)
			StartCoroutine(Play());
		else
		{
			Pause();
			if(onPauseReciever)
				onPauseReciever.SendMessage(onPauseMethod, SendMessageOptions.DontRequireReceiver);
		}
		paused = !paused;
	}
	
	/// <summary>
	/// Ignores repeat calls, and unlike the button it does not notify the pause receiver.
	/// </summary>
	public void ExternalPause()
	{
		if(paused == true)
			return;
		Pause();
		paused = true;
	}
	
	void Pause()
	{
		movieTexture.Pause();
		audio.Pause();
		
		NGUITools.SetActive(playButton, true);
		NGUITools.SetActive(pausedPlayButton, true);
		NGUITools.SetActive(pauseButton, false);
	}

	/// <summary>
	/// The readiness wait lets Play be started before Setup has finished loading.
	/// </summary>
	IEnumerator Play()
	{
		//YIELD WHILE LOADING
		while(movieTexture.isReadyToPlay == false)
			yield return null;
		
		movie.mainTexture = movieTexture;
		movieTexture.Play();
		audio.Play();
		
		// pressedPlay arms the end-of-movie check in Update.
		pressedPlay = true;
		
		NGUITools.SetActive(playButton, false);
		NGUITools.SetActive(pauseButton, true);
		NGUITools.SetActive(pausedPlayButton, false);
	}
	
	void Update()
	{
		// Finishing is detected from the audio, so a movie whose audio has stopped counts as ended
		// unless it was paused.
		if(movieTexture != null && pressedPlay == true && !audio.isPlaying && !paused)
		{
			NGUITools.SetActive(playButton, true);
			NGUITools.SetActive(pauseButton, false);
			NGUITools.SetActive(pausedPlayButton, false);
			NGUITools.SetActive(replayButton, false);
			
			
			pressedPlay = false;
			movieTexture.Stop();

			if(onFinishReciever)
				onFinishReciever.SendMessage(onFinishMethod, SendMessageOptions.DontRequireReceiver);
			
			if(destroyFinish == true)
			{
				Debug.Log(www.movie.duration);
				gameObject.Destroy();
				// Returning here skips the hide step for a destroyed player.
				return;
			}
			
			if(disableOnFinish)
				movie.gameObject.SetActive(false);
		}
	}
		
	public void OnCloseClick()
	{
		GA.API.Design.NewEvent("video:button:close:" + movieURL);
		movieTexture.Stop();
		audio.Stop();	
		TelneRenMain.MusicPlayer.Unpause();
		gameObject.Destroy();
	}
	
	public void OnClickReplay()
	{
		GA.API.Design.NewEvent("video:button:replay:" + movieURL);
		// Clearing pressedPlay first keeps Update from reporting a finish while Play waits to
		// restart.
		pressedPlay = false;
		movieTexture.Stop();
		audio.Stop();			
		OnClickPlay();		
	}
	
	/// <summary>
	/// Keeps only the last path segment and replaces the .ogg part with .mp4, so a/b/clip.ogg
	/// returns clip.mp4; a name without .ogg just gets .mp4 appended.
	/// </summary>
	public static string MobileURL(string streamedURL)
	{
		string[] pathParts = streamedURL.Split(new string[] { "/" }, StringSplitOptions.None);
		string fileName = pathParts[pathParts.Length - 1];
		string mp4FileName = fileName.Split(new string[] { ".ogg" }, StringSplitOptions.None)[0];
		mp4FileName += ".mp4";
		return mp4FileName;
	}
	
	private void OnDestroy()
	{
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		if (www != null)
			www.Dispose();
	}
}
