/*
 * Plays an intro movie streamed from a fixed URL, then moves to the Login scene. A skip button
 * appears at once for returning players, or after five seconds on a first visit. Start drives the
 * download and playback, ShowSkipButton delays the button, and OnSkipButtonClick cuts both short.
 * The shared isSkipping flag lets the coroutines stop once the player has skipped. Update
 * meanwhile reports how far the Login scene has streamed.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public sealed class IntroUI : MonoBehaviour
{
    private const string MOVIE_URL = "http://cdn.studio.example/cds/www/videos/MMStoryTrailer.ogg";

    public UITexture movie;
    public UILabel loadingLabel;
    public UnityEngine.GameObject skipButton;
    public UnityEngine.GameObject loadingGear;

    WWW www;
    MovieTexture movieTexture;

    bool isSkipping;

    void Awake()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;

        // The key is written on the first visit, so only later visits show the button straight
        // away.
        if (PlayerPrefs.HasKey("seen_intro"))
        {
            skipButton.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetInt("seen_intro", 1);
        }

        AudioDefaults.SetAudioSourceDefault(audio, AudioDefaults.SoundEffectDefault.UI);
    }

    IEnumerator Start()
    {
        StartCoroutine(ShowSkipButton());

        www = new WWW(MOVIE_URL);
        movieTexture = www.movie;

        while (!movieTexture.isReadyToPlay)
        {
            yield return null;
        }

        // Skip may be pressed during either wait, and OnSkipButtonClick has already started the
        // move to Login, so these checks stop a second transition from starting.
        if (isSkipping)
        {
            yield break;
        }

        audio.clip = movieTexture.audioClip;
        movie.mainTexture = movieTexture;

        movieTexture.Play();
        audio.Play();

        while (movieTexture.isPlaying)
        {
            yield return null;
        }

        if (isSkipping)
        {
            yield break;
        }

        skipButton.SetActive(false);

        StartCoroutine(GotoLoginScreen());
    }

    IEnumerator ShowSkipButton()
    {
        // Skipping within these five seconds hides the button, and the flag check keeps it from
        // reappearing.
        yield return new WaitForSeconds(5);

        if (!isSkipping)
        {
            skipButton.SetActive(true);
        }
    }

    void OnSkipButtonClick()
    {
        isSkipping = true;

        skipButton.SetActive(false);

        if (movieTexture)
        {
            movieTexture.Stop();
            audio.Stop();
        }

        if (www != null)
        {
            www.Dispose();
            // Nulled after disposal so OnDestroy does not dispose it a second time.
            www = null;
        }

        StartCoroutine(GotoLoginScreen());
    }

    IEnumerator GotoLoginScreen()
    {
        while (!Application.CanStreamedLevelBeLoaded("Login"))
        {
            yield return null;
        }
        Application.LoadLevel("Login");
    }


    void Update()
    { 

        // Stream progress from 0 to 1 becomes a rounded percent: 0.456 gives 46 and shows
        // "Loading... 46%". At 100 the label and gear are hidden instead.
        int progress = (int)Mathf.Round(Application.GetStreamProgressForLevel("Login") * 100);

        if (progress >= 100)
        {
            this.loadingLabel.gameObject.SetActive(false);
            loadingGear.SetActive(false);
           
        }
        else
        {

            loadingLabel.text = "Loading... " + progress + "%";
            
        }

    }

    void OnDestroy()
    {
        // Restores the loading priority that Awake raised, whichever way the scene is left.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        if (www != null)
        {
            www.Dispose();
        }
    }
}
