/*
 * Drives the level-end screen for both victory and defeat. Awake decides by outcome: on success it
 * records the finished level, advances to the next one and labels the next button; on defeat it
 * recolours the panel and labels it Try Again. Both branches start EndSequence. Start seeds the XP
 * total, lays out one portrait per unit and queues any upsell for the level-select screen.
 * EndSequence then animates four slides into place and adds medal and survivor XP to xpDisplayed,
 * which Update copies into the labels each frame. The next and back buttons may first show a
 * one-time callout before routing to a scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelneRen.Backend.VO;
using TelneRen.Utils;


public sealed class LevelEndUI : MonoBehaviour
{

    public UILabel nextLevelLabel;
    public GameObject nextLevelButton;
    public GameObject backToMapButton;

    public UISprite victoryDefeat;
    public UILabel victoryDefeatLabel;
    public UITexture backgroundImage;

    public GameObject endUI;
    public GameObject slide1;
    public GameObject slide2;
    public GameObject slide3;
    public GameObject slide4;

    public GameObject gear1;
    public GameObject gear2;

    public GameObject token1;
    public GameObject token2;
    public GameObject token3;

    public Transform slide3gear;

    public UILabel xpAmount;
    public UILabel turnsTakenAmount;
    public UILabel enemiesDefeatedAmount;

    public GameObject grubPrefab;

    public GameObject hudPortrait;

    public Transform hudPortraitBG;
    public Transform MMLogo1;
    public Transform MMLogo2;
    public GameObject slideSparks;

    public UISprite[] defeatTint;
    public GameObject[] defeatHide;

    public UILabel playerEncouragement;

    public AudioClip metalSlam;
    public AudioClip metalSlamBig;
    public AudioClip dynamoSpin;
    public AudioClip numberCountup;
    public AudioClip tokenGet;

    public AudioSource audioSourceSlamAndSpin;
    public AudioSource audioSourceFX1;

    public GameObject calloutPrefab;

    /// <summary>
    /// Running XP total shown by Update. It is seeded in Start and raised by EndSequence as each
    /// bonus appears.
    /// </summary>
    private int xpDisplayed;
    /// <summary>
    /// Starts at 5 but is replaced by LevelStatistics.UnitCount in Start and again in every Update.
    /// It sets portrait spacing, logo placement and background width.
    /// </summary>
    private int squadNumber = 5;
    /// <summary>
    /// Portraits built in Start; EndSequence walks them to award survivor XP.
    /// </summary>
    private List<GameObject> portraits = new List<GameObject>();
    private MusicPlayer musicPlayer;

    void Awake()
    {
        TelneRenState state = TelneRenState.Instance;
        // Captured before NextLevel runs, so it keeps the level just played while
        // TelneRenMain.CurrentLevel moves on.
        ScenarioMetadata currentLevel = TelneRenMain.CurrentLevel;

        if (HUD.Instance != null)
        {
            HUD.Instance.gameObject.SetActive(false);
        }

        musicPlayer = GameObject.FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;

        if (TelneRenMain.currentLevelSuccess)
        {
            TelneRenMain.lastLevel = TelneRenMain.CurrentLevel;
            // After this call, CurrentLevel is the following level, or null when none is left;
            // Start and Next both depend on that.
            TelneRenMain.NextLevel();

            if (musicPlayer != null)
            {
                musicPlayer.SwitchMusic((int)MusicPlayer.MusicIndex.victoryLoop);
            }
            
            // With no next level, the button reads Continue for test group C players who do not
            // have the finished level's chapter, and Done for everyone else.
            if (TelneRenMain.CurrentLevel == null)
            {
                if (state.GetTestGroup() == TestGroup.C && state.account.HasChapter(currentLevel.chapterID) == false)
                {
                    nextLevelLabel.text = "Continue";
                }
                else
                {
                    nextLevelLabel.text = "Done";
                }

            }
            else if (currentLevel.chapterID == 0)
            {
                // Chapter 0 levels end with Done even when a further level exists.
                nextLevelLabel.text = "Done";
            }
            else
            {
                nextLevelLabel.text = "Next Level";
            }
              
            StartCoroutine(EndSequence());
        }
        else
        {
            // Defeat recolours the listed sprites and hides the listed objects; victory leaves
            // them as the scene set them.
            foreach (UISprite sprite in defeatTint)
            {
                sprite.color = new Color32(173, 149, 206, 255);
            }
            foreach (GameObject g in defeatHide)
            {
                g.SetActive(false);
            }
            victoryDefeatLabel.text = "DEFEAT";
            victoryDefeatLabel.color = new Color32(164, 6, 43, 255);
            victoryDefeatLabel.effectColor = new Color32(105, 13, 44, 255);
            playerEncouragement.text = "HAVE COURAGE. TRY AGAIN.";
            playerEncouragement.color = new Color32(164, 6, 43, 255);
            try
            {
                // When the finished level is in chapter 0, the back button reads Login instead.
                if (currentLevel.chapterID == 0)
                {
                    UILabel playAgainLabel = backToMapButton.GetComponentInChildren<UILabel>();
                    playAgainLabel.text = "Login";
                }
            }
            catch (System.NullReferenceException)
            {
                //Do nothing after setting the alternative text.
            }

            // CurrentLevel is not advanced on defeat, so Next replays the same level.
            nextLevelLabel.text = "Try Again";
            StartCoroutine(EndSequence());
        }
    }

    void Start()
    {
        // Start runs after Awake has started EndSequence. That coroutine's first wait is 0.3 s and
        // its first XP bonus comes much later, so this seeding always precedes any increment.
        PopulateInitialValues();
        squadNumber = LevelStatistics.UnitCount;
        EventManager.Instance.SendEvent(new DestroyQuestEvent());

        GA.API.Design.NewEvent("screen:victory_defeat");

        // Null means Awake's NextLevel found no further level. The next button is hidden, the lone
        // back button is centred at x 0, and an upsell may be queued for LevelSelect.
        if (TelneRenMain.CurrentLevel == null)
        {
            nextLevelButton.SetActive(false);
            Vector3 buttonPos = backToMapButton.transform.localPosition;
            buttonPos.x = 0;
            backToMapButton.transform.localPosition = buttonPos;

            int currentChapter = TelneRenMain.lastLevel.chapterID;
            int nextChapterID = currentChapter + 1;
            TelneRenState state = TelneRenState.Instance;

            // Group C players without the current chapter get the upsell for that chapter. Anyone
            // else lacking the following chapter gets it for that one; for example, finishing
            // chapter 1 without owning chapter 2 sets ID 2.
            if (state.GetTestGroup() == TestGroup.C && state.account.HasChapter(currentChapter) == false)
            {
                LevelSelectUI.showUpSellOnStart = true;
                LevelSelectUI.upSellOnStartChapterID = currentChapter;
            }
             else if( state.account.HasChapter(nextChapterID) == false)
            {
                //show upsell for next level
                LevelSelectUI.showUpSellOnStart = true;
                LevelSelectUI.upSellOnStartChapterID = nextChapterID;
            }
        }

        int portraitCounter = 0;

        // Units without an asset or a portrait texture are skipped with a warning and do not
        // advance portraitCounter, so the next portrait takes their slot.
        foreach (Unit u in LevelStatistics.Units)
        {
            AssetUnit asset = TelneRenAsset.GetUnit(u.displayName);

            if (asset == null)
            {
                Debug.LogWarning("Could not add unit because it has not AssetUnit: " + u);
                continue;
            }

            Texture assetPortraitTexture = asset.portraitTexture;

            if (assetPortraitTexture == null)
            {
                Debug.LogWarning("Could not add unit because it has no portrait texture: " + u);
                continue;  
            }

            GameObject curPortrait = Instantiate(hudPortrait, slide4.transform.position, Quaternion.identity) as GameObject;
            curPortrait.transform.parent = slide4.transform;
            // Spreads the row around slide4's centre, 200 apart: with squadNumber 3, counters 0, 1
            // and 2 give x of -200, 0 and 200.
            curPortrait.transform.localPosition = new Vector3(0f + (portraitCounter * 200) - (squadNumber - 1) * 100, - 134f, -20f);
            curPortrait.transform.localScale = Vector3.one;
            portraits.Add(curPortrait);


            UITexture profilePic = curPortrait.transform.Find("Stats Parent/Profile Pic").GetComponent<UITexture>();
            profilePic.mainTexture = assetPortraitTexture;

            HUDPortrait control = curPortrait.GetComponent<HUDPortrait>();
            control.Unit = u;
            control.HideSpecialAbilityButtons();
            control.UpdateHealth(u.health);

            // The stats background, and for dead units the dead overlay as well, are set to the
            // same 176 by 224 size.
            control.bgStats.localScale = new Vector3(176f, 224f, 1f);

            if (u.health <= 0)
            {
                control.DeadState(true);
                control.deadState.gameObject.transform.localScale = new Vector3(176f, 224f, 1f);
            }

            portraitCounter += 1;
        }

        // The logos flank the row for three or four units, further out for four, and are hidden
        // from five up. With fewer than three they stay where the scene placed them.
        if (squadNumber == 3)
        {
            MMLogo1.localPosition = new Vector3(-450, -20, 0);
            MMLogo2.localPosition = new Vector3(450, -20, 0);
        }
        else if (squadNumber == 4)
        {
            MMLogo1.localPosition = new Vector3(-550, -20, 0);
            MMLogo2.localPosition = new Vector3(550, -20, 0);
        }
        else if (squadNumber >= 5)
        {
            MMLogo1.gameObject.SetActive(false);
            MMLogo2.gameObject.SetActive(false);
        }
        // Width is 200 per portrait plus 20, e.g. 620 for three units.
        hudPortraitBG.localScale = new Vector3((200 * squadNumber) + 20, 260, 0);
    }

    void PopulateInitialValues()
    {
        // Stored XP plus XP from enemies this level; medal and survivor bonuses are added on top
        // during EndSequence.
        xpDisplayed = StatHelper.LoadXP() + LevelStatistics.XpFromEnemies;
    }

    void Update()
    { 
        // The labels are rewritten every frame, so each increment EndSequence makes to xpDisplayed
        // shows at once.
        squadNumber = LevelStatistics.UnitCount;
        turnsTakenAmount.text = LevelStatistics.TurnsTaken.ToString();
        enemiesDefeatedAmount.text = LevelStatistics.EnemiesDefeated.ToString();
        xpAmount.text = xpDisplayed.ToString();
    }

    public void OnClickBackToMap()
    { 

        GA.API.Design.NewEvent("level_end:button:back_to_map");

        // While the main instance's callout flag is set, the callout appears first and receives
        // the name of the navigation method; otherwise the player goes straight to the map.
        if (TelneRenMain.Instance.showAMCallout)
        {
            ShowCallout("BackToMap");
        }
        else
        {
            BackToMap();
        }
    }

    private void BackToMap()
    {
        //Reset the music
        if (musicPlayer != null)
        { 
            musicPlayer.SwitchMusic((int)MusicPlayer.MusicIndex.mapScreenLoop);
        }

        TelneRenMain.ResetProgress();
        StartCoroutine(GotoScene("LevelSelect"));
    }

    public void OnClickNext()
    {
        // The event name carries the current button text, so it reads Next Level, Done, Continue
        // or Try Again.
        GA.API.Design.NewEvent("level_end:button:" + nextLevelLabel.text);
        if (TelneRenMain.Instance.showAMCallout)
        {
            ShowCallout("Next");
        }
        else
        {
            Next();
        }
    }

    private void Next()
    {
        //Go to the next level
         ScenarioMetadata current = TelneRenMain.CurrentLevel;
       

        // Start hides the next button when CurrentLevel is null, so this path normally runs with a
        // level to go to.
        if (current != null)
        { 
            int chapterID = current.chapterID;
            int levelID = current.levelID;

            // Chapter 0 always continues in UberGame.
            if (chapterID == 0)
            {
                StartCoroutine(GotoScene("UberGame"));
            }
            else if (TelneRenMain.gameMode == GameMode.Adventure)
            {
                   
                // Looks up the squad's Story-mode record for the level about to be played. A
                // missing record sends the player back to LevelSelect with progress reset;
                // otherwise they go on to LoadOut.
                if (TelneRenState.Instance.squad.GetLevel(chapterID, levelID, GameMode.Story) == null)
                {
                    TelneRenMain.ResetProgress();

                    //If the user has already been through Story mode and is here in Adventure mode, 
                    // they've completed the chapter.  Return them to the chapter select screen to engage the UpSell mechanic.
                    if (TelneRenState.Instance.GetTestGroup() == TestGroup.C)
                    {
                        //show upsell for next level
                        LevelSelectUI.showUpSellOnStart = true;
                        LevelSelectUI.upSellOnStartChapterID = chapterID;
                    }

                    StartCoroutine(GotoScene("LevelSelect"));

                }
                else
                {
                    //They've completed the level in Story mode already
                    StartCoroutine(GotoScene("LoadOut"));
                }


            }
            else if (TelneRenMain.gameMode == GameMode.Story)
            {
                //If in testgroup C and they don't have this chapter, when trying to go next, go to level select with upsell opened on this chapter

                if(TelneRenState.Instance.GetTestGroup() == TestGroup.C)
                { 
                    // Owners of the chapter, like players outside group C, go on to LevelLoad.
                    if (TelneRenState.Instance.account.HasChapter(chapterID) == false)
                    {
                        //Set the level back to the beginning.  They can unlock adventure mode by leveling up and that will make them start at the next level;
                        TelneRenMain.ResetProgress();

                        //show upsell for next level
                        LevelSelectUI.showUpSellOnStart = true;
                        LevelSelectUI.upSellOnStartChapterID = chapterID;

                        StartCoroutine(GotoScene("LevelSelect"));
                    }
                    else 
                    {
                        StartCoroutine(GotoScene("LevelLoad"));
                    }
                }
                else
                {
                    StartCoroutine(GotoScene("LevelLoad"));
                }
            }
        }
    }

    private void ShowCallout(string callBackMethod)
    {
        // Clearing the flag first makes the callout appear only once; the next click on either
        // button navigates directly.
        TelneRenMain.Instance.showAMCallout = false;
        GameObject anchor = GameObject.Find("LevelEndUI/Camera/Anchor (Center)");
        GameObject calloutGO = NGUITools.AddChild(anchor, calloutPrefab);

        NotificationUI calloutUI = calloutGO.GetComponentInChildren<NotificationUI>();

        calloutUI.transform.parent.transform.localPosition = new Vector3(0, 0, -50);

        // callBackMethod is "BackToMap" or "Next", matching this class's private method names, and
        // is passed along with this game object; keep the strings and method names in step.
        calloutUI.Configure("UNLOCKED",
                 "Adventure Mode + New Units!",
                 "Replay levels you've completed with any of your units in Adventure Mode.\nTry it out with some of the new units you've just unlocked!",
                 "Got it!",
                 this.gameObject,
                 callBackMethod);
    }

    public IEnumerator EndSequence()
    {
        // The pause after each medal token and each portrait bonus.
        float tokenRevealTime = .3f;

        yield return new WaitForSeconds(.3f);

        // Each slide move is followed by a wait equal to its tween time, so the slam sound, sparks
        // and shake land as the slide arrives.
        iTween.MoveTo(slide1, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "time", .6f, "easetype", iTween.EaseType.easeInQuint));

        yield return new WaitForSeconds(.6f);

        PlaySound(metalSlamBig, audioSourceFX1);
        ShakePosition();

        yield return new WaitForSeconds(.6f);
        RotateGears(1f);

        yield return new WaitForSeconds(.4f);

        // Reparenting before the move makes the local target relative to slide1, and every later
        // move of slide1 carries slide2 along. slide3 and slide4 follow the same pattern.
        slide2.transform.parent = slide1.transform;
        iTween.MoveTo(slide2, iTween.Hash("position", new Vector3(0, -350, 0), "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeInQuint));

        yield return new WaitForSeconds(.5f);

        PlaySound(metalSlam, audioSourceSlamAndSpin);
        Sparks(new Vector3(0, -170, 0));
        ShakePosition();

        // slide1 rises each time a slide locks on, to 140, then 260, then 520, lifting the growing
        // stack.
        iTween.MoveTo(slide1, iTween.Hash("position", new Vector3(0, 140, 0), "islocal", true, "time", .3f, "easetype", iTween.EaseType.easeOutQuint));

        // Any medal adds a 0.6 s pause before the token reveals; with none, the sequence goes
        // straight on.
        if (LevelStatistics.Medals > 0)
        {
            yield return new WaitForSeconds(.6f);
        }

        // Each medal earned shows its token with a +10 float-up and adds 10 to xpDisplayed; for
        // example, medals 0 and 2 give +20.
        if (LevelStatistics.HasMedal(0))
        {
            PlaySound(tokenGet, audioSourceFX1);
            token1.SetActive(true);

            XPEarnedFloatup(token1.transform, 10);
            xpDisplayed += 10;

            yield return new WaitForSeconds(tokenRevealTime);
        }

        if (LevelStatistics.HasMedal(1))
        {
            PlaySound(tokenGet, audioSourceFX1);
            token2.SetActive(true);

            XPEarnedFloatup(token2.transform, 10);
            xpDisplayed += 10; 

            yield return new WaitForSeconds(tokenRevealTime);
        }

        if (LevelStatistics.HasMedal(2))
        {
            PlaySound(tokenGet, audioSourceFX1);
            token3.SetActive(true);

            XPEarnedFloatup(token3.transform, 10);
            xpDisplayed += 10;

            yield return new WaitForSeconds(tokenRevealTime);
        }

        yield return new WaitForSeconds(.3f);

        

        RotateGears(1f);

        yield return new WaitForSeconds(.4f);

        slide3.transform.parent = slide1.transform;
        iTween.MoveTo(slide3, iTween.Hash("position", new Vector3(0, -590, 0), "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeInQuint));

        yield return new WaitForSeconds(.5f);

        PlaySound(metalSlam, audioSourceSlamAndSpin);
        Sparks(new Vector3(0, -390, 0));
        ShakePosition();

        iTween.MoveTo(slide1, iTween.Hash("position", new Vector3(0, 260, 0), "islocal", true, "time", .3f, "easetype", iTween.EaseType.easeOutQuint));

        yield return new WaitForSeconds(.8f);
        yield return new WaitForSeconds(.6f);

        RotateGears(1f);

        yield return new WaitForSeconds(.4f);

        slide4.transform.parent = slide1.transform;
        iTween.MoveTo(slide4, iTween.Hash("position", new Vector3(0, -910, 0), "islocal", true, "time", .5f, "easetype", iTween.EaseType.easeInCubic));

        yield return new WaitForSeconds(.5f);

        PlaySound(metalSlam, audioSourceSlamAndSpin);
        Sparks(new Vector3(0, -640, 0));
        ShakePosition();

        iTween.MoveTo(slide1, iTween.Hash("position", new Vector3(0, 520, 0), "islocal", true, "time", .4f, "easetype", iTween.EaseType.easeOutQuint));

        yield return new WaitForSeconds(.6f);
        
        // Each living unit adds 20, so three of four alive give +60. Every portrait, dead or
        // alive, still costs the 0.3 s pause.
        foreach (GameObject curPortrait in portraits)
        {
            HUDPortrait hudControl = curPortrait.GetComponent<HUDPortrait>();
            if (hudControl.Unit.health > 0)
            {
                XPEarnedFloatup(hudControl.bgStats, 20);
                xpDisplayed += 20;
            }
            yield return new WaitForSeconds(tokenRevealTime);
        }

        // Unlike in Awake and BackToMap, musicPlayer is not checked for null here.
        musicPlayer.SwitchMusic((int)MusicPlayer.MusicIndex.mapScreenLoop);
        
    }

    /// <summary>
    /// Both gears turn three full rotations about z in opposite directions over the given duration,
    /// with the dynamo sound.
    /// </summary>
    private void RotateGears(float duration)
    {
        PlaySound(dynamoSpin, audioSourceSlamAndSpin);
        iTween.RotateBy(gear1, iTween.Hash("amount", new Vector3(0f, 0f, 3f), "easetype", iTween.EaseType.easeInOutQuart, "time", duration));
        iTween.RotateBy(gear2, iTween.Hash("amount", new Vector3(0f, 0f, -3f), "easetype", iTween.EaseType.easeInOutQuart, "time", duration));
    }

    private void ShakePosition()
    {
        // Shakes the whole end UI by a small x and y offset for 0.4 s.
        iTween.ShakePosition(endUI, new Vector3(.024f, .024f, 0), 0.4f);
    }

    /// <summary>
    /// Calling Play on a source that is already sounding restarts it, so a new clip on the same
    /// source cuts off the one still playing.
    /// </summary>
    private void PlaySound(AudioClip clip, AudioSource source)
    {
        source.clip = clip;
        source.Play();
    }

    public void OnDestroy()
    {
        // Clears the level's statistics once this screen goes away, after every read of them here.
        LevelStatistics.Reset();
    }

    IEnumerator GotoScene(string sceneName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        Application.LoadLevel(sceneName);
    }

    private void XPEarnedFloatup(Transform anchor, int xp)
    {
        GameObject xpFloatUp = Instantiate(grubPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        XPFloatUpUI xpUI = xpFloatUp.GetComponent<XPFloatUpUI>();
        xpUI.grubAmount.text = "+" + xp;

        // Parented to the anchor's parent and placed at the anchor's world position, so the
        // float-up sits on the token or stats panel as its sibling.
        xpFloatUp.transform.parent = anchor.parent;
        xpFloatUp.transform.position = anchor.position;
        xpFloatUp.transform.localScale = Vector3.one;

    }

    private void Sparks(Vector3 localPosition)
    {
        // Parented to slide1 so the local positions match the seams: -170, -390 and -640 lie
        // between slides placed at 0, -350, -590 and -910.
        GameObject sparks = Instantiate(slideSparks) as GameObject;
        sparks.transform.parent = slide1.transform;
        sparks.transform.localPosition = localPosition;
    }
}
