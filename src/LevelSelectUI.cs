/*
 * Runs the level-select screen. It reopens the chapter stored in PlayerPrefs "ChapterSelectMap",
 * sets each level button's status from the squad's progress, and shows chapter locks and upsell
 * buttons for test group C. Picking a level stores it with TelneRenMain.SetNextLevel and opens the
 * mode panel. The chosen mode then loads LevelLoad for Story or LoadOut for Adventure. Every scene
 * change goes through GotoScene, which waits for the scene to be streamable first.
 */
using UnityEngine;
using TelneRen.UI;
using System.Collections;
using TelneRen.Backend.VO;
using System;
using TelneRen.Store;

public sealed class LevelSelectUI : MonoBehaviour
{
    public GameObject backButton;
    public GameObject modeSelectPanel;
    public GameObject messageBoxPrefab;
    public LevelSelectButtonUI[] chapter1Buttons;
    public LevelSelectButtonUI[] chapter2Buttons;
    public GameObject chapter1UpsellBtn;
    public GameObject chapter2UpsellBtn;
    public UISprite[] chapter1Locks;
    public UISprite[] chapter2Locks;
    public GameObject[] chapterPanels;
    public GameObject worldMap;
    public GameObject storeButton;
    public GameObject unitButton;
    public GameObject storePrefab;
    public GameObject upSellPrefab;

    // new up sell stuff
    public string currencyType = "usd";
    public int chapterPriceTier = 8;

    /// <summary>
    /// Public static settings that persist across scene loads.
    /// </summary>
    public static bool showUpSellOnStart = false;
    public static int upSellOnStartChapterID = -1;

    public ChapterSelectButtonState[] chapterPlayButtons;

    public bool[] chaptersOnSale;

    private TelneRenState state;
    private string selectedLevelName;

    private void Awake()
    {
        state = TelneRenState.Instance;
        selectedLevelName = String.Empty;

        // A missing key reads as 0, which opens the world map. Chapter 0 is handled here, so the
        // Uber level path in OnChapterSelect is not triggered on load.
        int chapter = PlayerPrefs.GetInt("ChapterSelectMap");
        switch (chapter)
        {
            case 0:
                BackToWorldMap();
                break;
            default:
                OnChapterSelect(chapter);
                break;
        }

        UpdateAllButtons();
        UpdateAllLevelLocks();
    }

    private void Start() { GA.API.Design.NewEvent("screen:level_select"); }

    private void SetChapter1Locks(bool active)
    {
        foreach (UISprite lockimg in chapter1Locks)
        {
            // Unity's bool conversion skips unassigned or destroyed sprites in the array.
            if (lockimg)
                lockimg.gameObject.SetActive(active);
        }
    }

    private void SetChapter2Locks(bool active)
    {
        foreach (UISprite lockimg in chapter2Locks)
        {
            if (lockimg)
                lockimg.gameObject.SetActive(active);
        }
    }

    private void UpdateAllButtons()
    {
        UpdateChapterButtons();

        UpdateButtons(state.squad, chapter1Buttons);
        UpdateButtons(state.squad, chapter2Buttons);
    }

    private void UpdateChapterButtons()
    {
        Debug.Log("Chapter status: C1=" + state.account.HasChapter(1) + " C2=" + state.account.HasChapter(2));

        foreach (ChapterSelectButtonState button in chapterPlayButtons)
        {
            switch (button.chapterID)
            {
            }
            
        }
    }

    private void UpdateAllLevelLocks()
    {
        // Only test group C shows chapter locks and upsell buttons. Every other group hides all of
        // them and returns early.
        if (TelneRenState.Instance.GetTestGroup() != TestGroup.C)
        {
            SetChapter1Locks(false);
            SetChapter2Locks(false);
            chapter1UpsellBtn.SetActive(false);
            chapter2UpsellBtn.SetActive(false);
            return;
        }
        else
        {
            // Locks and upsell buttons show exactly when the account does not own that chapter.
            SetChapter1Locks(!state.account.HasChapter(1));
            Debug.Log("Updating chapter locks... HasChapter(1) = " + state.account.HasChapter(1));
            SetChapter2Locks(!state.account.HasChapter(2));
            Debug.Log("Updating chapter locks... HasChapter(2) = " + state.account.HasChapter(2));
            chapter1UpsellBtn.SetActive(!state.account.HasChapter(1));
            chapter2UpsellBtn.SetActive(!state.account.HasChapter(2));
        }
    }

    /// <summary>
    /// Walks the buttons in array order, so the array must follow play order. A completed level
    /// sets previousLevelComplete on the next button. That button is unlocked unless a test-group
    /// rule applies. For example, with L1 completed and L2 unplayed, L1 is Completed, L2 is
    /// Unlocked and L3 is Locked.
    /// </summary>
    private void UpdateButtons(Squad squad, LevelSelectButtonUI[] buttons)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            LevelSelectButtonUI button = buttons[i];
            // Metadata is looked up from the button's mapName and scenarioName. A null result
            // locks the button.
            ScenarioMetadata metadata = TelneRenAsset.LoadScenarioMetadata(button.mapName, button.scenarioName);

            // if no mapName or scenarioName is specified in the level entity, lock the button
            if (metadata == null)
            {
                button.SetStatus(LevelStatus.Locked);
                continue;
            }

            // discover the player's progress for the given level
            SquadChapter chapter = squad.GetChapter(metadata.chapterID);
            int chapterNum = metadata.chapterID;

            TestGroup test = state.GetTestGroup();
            
            if (chapter != null)
            {
                Level story = chapter.GetLevel(metadata.levelID, GameMode.Story);
                int levelNum = metadata.levelID;

                if (story != null)
                {
                    // Story and adventure ratings are OR-combined into token bits. Story 1 with
                    // adventure 2 gives 3, which shows tokens 0 and 1.
                    int rating = story.rating;

                    Level adventure = chapter.GetLevel(metadata.levelID, GameMode.Adventure);
                    if (adventure != null)
                    {
                        rating |= adventure.rating;
                    }

                    button.SetStatus(LevelStatus.Completed, rating);

                    if (i + 1 < buttons.Length)
                    {
                        buttons[i + 1].previousLevelComplete = true;
                    }
                }
                
                // if only basic levels TestGroup is selected, override the Level Train button
                // and don't unlock the rest of the level
                else if (button.previousLevelComplete ||
                        (i == 0 && story == null))
                {
                    // In group C, an unowned chapter allows only level 1. In group B, an unowned
                    // chapter 1 keeps even reachable levels locked.
                    if ( (test == TestGroup.C && !state.account.HasChapter(chapterNum) && levelNum != 1) ||
                        (test == TestGroup.B && !state.account.HasChapter(chapterNum) && chapterNum == 1))   // uhhh dirty fixes. This means never allow more than 2 chapters.
                    {
                        Debug.Log("Ok, button locked because of test group. " + button.name);
                        button.SetStatus(LevelStatus.Locked);
                    }
                    else
                    {
                        button.SetStatus(LevelStatus.Unlocked);
                    }
                }
                else
                {
                    button.SetStatus(LevelStatus.Locked);
                }
            }
            else
            {
                // With no chapter record at all, only the first button of the chapter is playable.
                if (i == 0)
                {
                    button.SetStatus(LevelStatus.Unlocked);
                }
                else
                {
                    button.SetStatus(LevelStatus.Locked);
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on the clicked object's name. Names other than the two mode names do nothing.
    /// </summary>
    public void OnModeSelect(GameObject target)
    {
        if (target.name == "Story Mode")
        {
            GA.API.Design.NewEvent(string.Format("levels:button:mode:story:{0}", selectedLevelName));
            TelneRenMain.gameMode = GameMode.Story;
            StartCoroutine(GotoScene("LevelLoad"));
        }
        else if (target.name == "Adventure Mode")
        {
            GA.API.Design.NewEvent(string.Format("levels:button:mode:adventure:{0}", selectedLevelName));
            TelneRenMain.gameMode = GameMode.Adventure;
            StartCoroutine(GotoScene("LoadOut"));
        }
    }

    public void OnLevelSelect(GameObject target)
    {
        LevelSelectButtonUI levelButton = target.GetComponent<LevelSelectButtonUI>();
        // The click can come from the background, so its linked main button is used in its place.
        if (!levelButton)
        {
            levelButton = target.GetComponent<LevelSelectButtonBgUI>().mainButton;
        }

        // This "map, scenario" string is reused in the mode-select analytics events.
        selectedLevelName = string.Format("{0}, {1}", levelButton.mapName, levelButton.scenarioName);
        GA.API.Design.NewEvent(string.Format("levels:button:level:{0}", selectedLevelName));

        TelneRenMain.SetNextLevel(levelButton.mapName, levelButton.scenarioName);

        // display mode select
        modeSelectPanel.SetActive(true);
        modeSelectPanel.GetComponent<ModeSelectUI>().SetUp();
    }

    public void OnChapterSelect(GameObject target)
    {
        ChapterSelectButtonUI button = target.GetComponent<ChapterSelectButtonUI>();

        OnChapterSelect(button.chapterNumber);
    }

    /// <summary>
    /// Chapter 1 maps to chapterPanels[0]. The choice is saved so Awake reopens this panel the next
    /// time the screen loads.
    /// </summary>
    public void OnChapterSelect(int chapterID)
    {
        // special Uber Level case
        if (chapterID == 0)
        {
            // Chapter 0 skips the map and starts the Uber level directly in Story mode.
            TelneRenMain.SetNextLevel("Uber Level", "Uber Level Scenario");
            TelneRenMain.gameMode = GameMode.Story;
            StartCoroutine(GotoScene("LevelLoad"));
            return;
        }


        chapterPanels[chapterID - 1].SetActive(true);
        PlayerPrefs.SetInt("ChapterSelectMap", chapterID);
        GA.API.Design.NewEvent("levels:auto:chapter:" + chapterID);

        worldMap.SetActive(false);
        backButton.SetActive(true);
    }

    private void OnClickChapterUpsell(int chapterId)
    {
        ShowUpSell(chapterId);
    }

    public void OnUnitLibrarySelect()
    {
        GA.API.Design.NewEvent("levels:button:unitlibrary");
        StartCoroutine(GotoScene("UnitLibrary"));
    }

    private void OnStoreSelect(GameObject button)
    {
        GA.API.Design.NewEvent("levels:button:store");
        GameObject anchor = GameObject.Find("UI Root (2D)/Camera/Center Anchor");
        GameObject go = NGUITools.AddChild(anchor, storePrefab);
        go.name = "Store";
        go.transform.localPosition = new Vector3(0, 0, -200);
    }

    public void OnFindOutMoreSelect(GameObject chapterButton)
    {
        int chapterID = chapterButton.GetComponent<ChapterSelectButtonUI>().chapterNumber;
        GA.API.Design.NewEvent("chapters:button:findoutmore:" + chapterID);
        ShowUpSell(chapterID);
    } 

    /// <summary>
    /// The upsell is created under the center anchor at z -100, so it draws in front of the map.
    /// </summary>
    private void ShowUpSell(int chapterID)
    {
        GameObject anchor = GameObject.Find("UI Root (2D)/Camera/Center Anchor");
        GameObject upSell = NGUITools.AddChild(anchor, upSellPrefab);


        if(chaptersOnSale == null)
        {
            // When no sale flags are set, three chapters default to not on sale. chapterID 2 reads
            // index 1.
            chaptersOnSale = new bool[3];
        }

            bool chapterSale = chaptersOnSale[chapterID - 1];
        upSell.GetComponentInChildren<UpSellUI>().SetUpSell(chapterID, chapterSale);
        upSell.transform.localPosition = new Vector3(0, 0, -100);
    }

    public void BackToWorldMap()
    {
        GA.API.Design.NewEvent("levels:button:world");
        foreach (GameObject panel in chapterPanels)
        {
            panel.SetActive(false);
        }
        worldMap.SetActive(true);
        backButton.SetActive(false);
        // Stores 0, so the next visit starts on the world map.
        PlayerPrefs.SetInt("ChapterSelectMap", 0);
    }

    public void OnGoToLanding()
    {
        GA.API.Design.NewEvent("levels:button:landing");
        StartCoroutine(GotoScene("LandingScreen"));
    }

    public void OnPlayIntro()
    {
        GA.API.Design.NewEvent("levels:button:play_intro");
        WelcomeUI.autoLoadUber = true;
        StartCoroutine(GotoScene("Welcome"));
    }

    /// <summary>
    /// Waits, with background loading at high priority, until the scene can be loaded. It then
    /// loads the scene non-additively, which replaces this one.
    /// </summary>
    private IEnumerator GotoScene(string sceneName)
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Application.LoadLevel(sceneName);
    }

}
