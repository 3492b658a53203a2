/*
 * Shows a loading screen while the "Game" scene streams in and loads additively. Awake fills the
 * title, the objectives and the image from TelneRenMain.CurrentLevel. The Start coroutine runs the
 * load and then waits until a ShowHUDEvent arrives. The handler for that event blocks engine
 * updates and sets isReadyToPlay. Start then waits one more second, destroys this screen, shows
 * the HUD again and unblocks the engine. OnPlayButtonClick does the same teardown without waiting.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public sealed class LevelLoadUI : MonoBehaviour
{
    public UIImageButton playButton;
    public UITexture interstitialImage;
    public UILabel objectiveLabel;
    public UILabel titleLabel;
    public UILabel loadingLabel;
    public Transform titleGlow;
    public GameObject loadingGear;

    private ScenarioMetadata metadata;
    private bool isReadyToPlay;

    private void Awake()
    {
        metadata = TelneRenMain.CurrentLevel;
        
        // The ?? operator binds looser than +, so a null title falls back to "mapName,
        // scenarioName", for example "Hills, Ambush".
        titleLabel.text = metadata.title ?? metadata.mapName + ", " + metadata.scenarioName;
        // The glow's width follows the title: the label's rendered width times its x scale, plus
        // 170. The y scale keeps its current value.
        titleGlow.localScale = new Vector3(titleLabel.relativeSize.x * titleLabel.gameObject.transform.localScale.x + 170, titleGlow.localScale.y, 1);

        StringBuilder objectivesText = new StringBuilder();
        // A level with no objectives shows its scenario description instead of an orders list.
        if (metadata.objectives.Count == 0)
        {
            objectivesText.Append(metadata.scenarioDescription);
        }
        else
        {
            objectivesText.Append("Your Orders:\n");
            // Two objectives "Hold" and "Escape" give "Your Orders:\n- Hold\n- Escape". The check
            // below keeps a newline off the end of the last line.
            for (int i = 0; i < metadata.objectives.Count; i++)
            {
                objectivesText.Append("- ");
                objectivesText.Append(metadata.objectives[i]);
                if (i < metadata.objectives.Count - 1)
                {
                    objectivesText.Append("\n");
                }
            }
        }
        objectiveLabel.text = objectivesText.ToString();

        // Without an image path the texture already on the widget stays in place.
        if (metadata.imagePath != null && metadata.imagePath != string.Empty)
        {
            interstitialImage.mainTexture = metadata.ImageTexture;
        }

        loadingLabel.text = "Loading...";
    }

    private void OnEnable()
    {
        // This subscription is paired with the removal in OnDisable, so destroying this screen
        // also drops the handler.
        EventManager.Instance.AddListener<ShowHUDEvent>(OnShowHUD);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveListener<ShowHUDEvent>(OnShowHUD);
    }

    private IEnumerator Start()
    {
        GA.API.Design.NewEvent("screen:level_load");
        float startTime = Time.realtimeSinceStartup;

        // High background priority applies only while waiting for the stream. It goes back to Low
        // before the level itself loads.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded("Game"))
        {
            // Stream progress runs from 0 to 1. A value of 0.456 shows "Loading... 45%", because
            // the int cast truncates.
            int percent = (int)(Application.GetStreamProgressForLevel("Game") * 100);
            loadingLabel.text = "Loading... " + percent + "%";
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // The additive load keeps this screen alive on top of the game scene until the teardown
        // below.
        yield return Application.LoadLevelAdditiveAsync("Game");

        yield return StartCoroutine(TelneRenCache.Deinit());
        yield return Resources.UnloadUnusedAssets();

        // The HUD stays hidden behind this screen until the game reports that it is ready.
        if (HUD.Instance != null)
        {
            HUD.Instance.gameObject.SetActive(false);
        }

        float endTime = Time.realtimeSinceStartup;
        // The time measured covers the streaming, the additive load and the cache and asset
        // unloading, in real-time seconds.
        GA.API.Design.NewEvent("level_load:loadtime:" + metadata.LevelName, endTime - startTime);

        while (!isReadyToPlay) 
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        // Destroy takes effect at the end of the frame, so the HUD and unblock lines after it
        // still run.
        Destroy(gameObject);
        if (HUD.Instance != null)
        {
            HUD.Instance.gameObject.SetActive(true);
        }
        EventManager.Instance.SendEvent(new UnblockEngineUpdateEvent());
    }

    private void OnShowHUD(ShowHUDEvent evt)
    {
        // Engine updates stay blocked until the teardown sends UnblockEngineUpdateEvent.
        EventManager.Instance.SendEvent(new BlockEngineUpdateEvent());
        isReadyToPlay = true;
    }

    private void OnPlayButtonClick()
    {
        GA.API.Design.NewEvent("button:level_load:play");

        // Teardown is the same as at the end of Start, run at once when the player presses play.
        Destroy(gameObject);
        if (HUD.Instance != null)
        {
            HUD.Instance.gameObject.SetActive(true);
        }
        EventManager.Instance.SendEvent(new UnblockEngineUpdateEvent());
    }
}
