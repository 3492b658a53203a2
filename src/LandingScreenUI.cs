/*
 * Runs the landing screen. When no account is loaded yet, it fetches the account, then that
 * account's first squad, and goes straight into PlayGame from the squad callback; otherwise it
 * just reveals the play button. PlayGame and OnClickReplay hide the menu buttons, show the loading
 * cog and label, and start GotoLevel. GotoLevel waits for the cache to initialise and the scene to
 * stream before loading it. Update shows streaming progress once play starts and keeps the
 * full-screen checkbox and saved setting in step with the actual screen mode.
 */
using UnityEngine;

public sealed class LandingScreenUI : MonoBehaviour
{
    public UnityEngine.GameObject usernamePanel;
    public UnityEngine.GameObject landingPanel;
    public static int startWithXP = 0;

    public UITextboxMagic codeField;
    public UITextboxMagic usernameField;

    public UnityEngine.GameObject playNowButton;
    public UnityEngine.GameObject replayDemoButton;
    public UnityEngine.GameObject moreLevelsButton;
    public UnityEngine.GameObject playNowButtonBG;
    public UnityEngine.GameObject codeErrorMessage;
    public UnityEngine.GameObject usernameDetails;
    public UILabel usernameLabel;
    public UILabel usernameErrorMessage;
    public UnityEngine.GameObject messageBoxPrefab;
    public UnityEngine.GameObject loadingCog;
    public UILabel loadingLabel;
    public UICheckbox fullScreenCheckBox;
    public UnityEngine.GameObject fullscreenLabel;

    public UnityEngine.GUISkin inputText;

    private UnityEngine.GameObject errorBox;
    private float nextTime = 0.0f;

    /// <summary>
    /// Set only by PlayGame; until then Update leaves the loading label untouched.
    /// </summary>
    private bool playNowButtonPressed = false;

    TelneRenState state;

    enum LandingScreenState { Normal, EnterCode, ChooseUsername };
    LandingScreenState screenState;

    void Awake()
    {
        state = TelneRenState.Instance;

        // An id of -1 marks an account not fetched yet. That path never calls UpdateScreen and
        // reaches PlayGame through the two backend callbacks without any click.
        if(state.account.id == -1)
        {
            LoadAccount();
        }
        else {
            screenState = LandingScreenState.Normal;
            UpdateScreen(); 
        }
        
        // Seeds the checkbox from the saved setting; Update then re-syncs it every quarter second.
        this.fullScreenCheckBox.isChecked = TelneRenSettings.FullScreen;
        GA.API.Design.NewEvent("screen:landing");
    }

    void LoadAccount()
    {

        // A failed load is logged and goes no further; the first squad is always the one used.
        TelneRen.Backend.DataService.Instance.Account((error, account) =>
        { 
            if (error != null || account == null)
            {
                Debug.Log(error);
                return;
            }
            this.state.account = account;
            LoadSquad(state.account.squads[0].id);

        });
    }

    void AddUberXPToSquad()
    {
        string squadID = TelneRenState.Instance.squad.id;
        int earnedXP = startWithXP;
        startWithXP = 0;

        TelneRen.Backend.VO.UpdateChapterProgress updates = new TelneRen.Backend.VO.UpdateChapterProgress(0, squadID, earnedXP, null);
        updates.levels.Add(new TelneRen.Backend.VO.Level(1, LevelStatistics.Medals, LevelStatistics.Mode ));

        TelneRen.Backend.DataService.Instance.UpdateChapterProgress(updates, (error, response) =>
        {
            if (error == null)
            { 
                TelneRenState.Instance.squad.xp = earnedXP;
                TelneRenUber.Instance.ClearUberState();
            }
            else
            { 
                Debug.Log(error);
            }
        });
    }


    void LoadSquad(string squadID)
    {
        TelneRen.Backend.DataService.Instance.Squad(squadID, (error, squad) =>
        {
            // On failure the chain stops here, so PlayGame is never reached and the screen stays
            // as it was.
            if (error != null || squad == null)
            {
                Debug.Log(error);
                return;
            }
            state.squad = squad;
            PlayGame();
        });
    }

    void UpdateScreen()
    {


        playNowButton.SetActive(true);
        playNowButtonBG.SetActive(true);
        this.loadingLabel.gameObject.SetActive(false);
        loadingCog.SetActive(false);


    }

    void Update()
    {
        if (playNowButtonPressed)
        { 

            // 0.734 of LevelSelect streamed shows "Loading... 73%". Once it reaches 100 the text
            // keeps its last value.
            int progress = (int)Mathf.Round(Application.GetStreamProgressForLevel("LevelSelect") * 100);
            if (progress < 100)
            {
                loadingLabel.text = "Loading... " + progress + "%";
               
            }
        }

        // Polled on real time, so the check runs every 0.25 s whatever Time.timeScale is, rather
        // than every frame.
        if (Time.realtimeSinceStartup >= nextTime)
        {
            nextTime = Time.realtimeSinceStartup + .25f;
            // A mismatch between the real mode and the saved one is logged as a full-screen event
            // before the saved value is overwritten to match.
            if (Screen.fullScreen != TelneRenSettings.FullScreen)
            {
                GA.API.Design.NewEvent("landing:button:fullscreen");
            }

            fullScreenCheckBox.isChecked = Screen.fullScreen;
            TelneRenSettings.FullScreen = Screen.fullScreen;
        }
    }

    System.Collections.IEnumerator GotoLevel(string levelName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        // The cache must finish initialising first; the streaming check starts only once that
        // coroutine completes.
        yield return StartCoroutine(TelneRenCache.Init());
        while (!Application.CanStreamedLevelBeLoaded(levelName))
        {
            yield return null;
        }
        // Priority drops back to low before LoadLevel so the high setting does not persist into
        // the next scene.
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Application.LoadLevel(levelName);
    }

    void PlayGame() {

        // Sent even when PlayGame runs from the squad callback with no button press.
        GA.API.Design.NewEvent("landing:button:play_now");

        playNowButtonPressed = true;
        playNowButton.SetActive(false);
        replayDemoButton.SetActive(false);
        moreLevelsButton.SetActive(false);
        playNowButtonBG.SetActive(false);
        loadingCog.SetActive(true);
        loadingLabel.gameObject.SetActive(true);
        StartCoroutine(GotoLevel("LevelSelect"));
    }

    void OnClickReplay()
    {
        GA.API.Design.NewEvent("landing:button:replay");
        
        playNowButton.SetActive(false);
        replayDemoButton.SetActive(false);
        moreLevelsButton.SetActive(false);
        loadingCog.SetActive(true);
        loadingLabel.gameObject.SetActive(true);
        // The level choice is stored before the UberGame scene load begins.
        TelneRenMain.SetNextLevel("Uber Level", "Uber Level Scenario");
        StartCoroutine(GotoLevel("UberGame"));
    }

    public void ToggleFullScreen(bool check)
    {
        GA.API.Design.NewEvent("landing:button:fullscreen:" + check);

        TelneRenSettings.ToggleFullScreen(check);
    }
}
