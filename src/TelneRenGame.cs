/*
 * Runs the play session: it makes sure the renderer, input and analytics components sit on the
 * same object, sets up audio, starts a local server and the game engine, and ticks both every
 * frame. Engine updates pause while block events are outstanding. The number of outstanding blocks
 * is counted in numBlocks and mirrored in the static IsBlocked. Quest events send analytics, save
 * the level result to the backend for the active squad, and then load either the additive LevelEnd
 * scene or the UberEnd scene. Listeners added in Awake are removed in OnDestroy, which also cleans
 * up the engine and server in the reverse order of their initialization.
 */
using UnityEngine;
using GA;

/// <summary>
/// Handles running the app.
/// </summary>
[RequireComponent(typeof(GamePropRenderer))]
[RequireComponent(typeof(InputManager))]
[RequireComponent(typeof(GameHexRenderer))]
[RequireComponent(typeof(GameUnitRenderer))]
[RequireComponent(typeof(GameLightRenderer))]
[RequireComponent(typeof(GameAnalyticsListener))]
public class TelneRenGame : MonoBehaviour
{
	/// <summary>
	/// Counts block events not yet matched by an unblock, and the engine updates only while it is
	/// zero. For example, two blocks and one unblock leave it at 1, so the engine stays paused.
	/// </summary>
	private int							numBlocks = 0;
	private TelneRenState				state;

	private GameEngine					gameEngine = new GameEngine();
	private LocalServer					localServer = new LocalServer();

	public static bool					IsBlocked { get; private set; }

	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	public void Awake()
	{
		// mark the main scene camera as editor only and remove its audio listener
		GameObject mainCamera = GameObject.Find("Main Camera");
		if(mainCamera != null)
		{
			// The scene camera's AudioListener is destroyed because Unity expects only one active
			// listener in a scene.
			mainCamera.tag = "EditorOnly";
			AudioListener mainAudioListener = mainCamera.GetComponent<AudioListener>();
			if (mainAudioListener != null)
			{
				Destroy(mainAudioListener);
			}
		}

		// load the music player
		if(!FindObjectOfType(typeof(MusicPlayer))) {
			// A music player already in the scene is reused rather than duplicated.
			Instantiate(Resources.Load("Audio/Music/Music Player"));
		}
		
		// set sound
		AudioListener.volume = NGUITools.soundVolume;

		EventManager evtMgr = EventManager.Instance;
		evtMgr.AddListener<BlockEngineUpdateEvent>(OnBlockEngineUpdate);
		evtMgr.AddListener<UnblockEngineUpdateEvent>(OnUnblockEngineUpdate);
		evtMgr.AddListener<QuestSuccessEvent>(OnQuestSuccess);
		evtMgr.AddListener<QuestFailedEvent>(OnQuestFailed);
		evtMgr.AddListener<CreateQuestEvent>(OnQuestCreated);
		evtMgr.AddListener<DestroyQuestEvent>(OnQuestDestroyed);
		// The local server is initialized before the engine, and OnDestroy cleans up the engine
		// first.
		localServer.Initialize();
		gameEngine.Initialize();

		// initialize TelneRenState instance
		state = TelneRenState.Instance;
	}
	
	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	public void OnDestroy()
	{
		EventManager evtMgr = EventManager.Instance;
		evtMgr.RemoveListener<BlockEngineUpdateEvent>(OnBlockEngineUpdate);
		evtMgr.RemoveListener<UnblockEngineUpdateEvent>(OnUnblockEngineUpdate);
		evtMgr.RemoveListener<QuestSuccessEvent>(OnQuestSuccess);
		evtMgr.RemoveListener<QuestFailedEvent>(OnQuestFailed);
		evtMgr.RemoveListener<CreateQuestEvent>(OnQuestCreated);
		evtMgr.RemoveListener<DestroyQuestEvent>(OnQuestDestroyed);
		gameEngine.Cleanup();
		localServer.Cleanup();
	}

	/// <summary>
	/// Start is called just before any of the Update methods is called the first time.
	/// </summary>
	private void Start ()
	{
		gameEngine.Start();
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	private void Update ()
	{
		localServer.Update();
		// The local server updates every frame even while blocked, and only the engine waits for
		// numBlocks to return to zero.
		if (numBlocks == 0)
		{
			gameEngine.Update();
		}
	}

	private void OnQuestCreated(CreateQuestEvent evt)
	{
		ScenarioMetadata md = evt.quest.scenarioMetadata;
		if(md != null)
		{
			// Tags analytics with the quest's level name, and a quest without metadata leaves the
			// current area unchanged.
			SettingsGA.SetCustomArea(md.LevelName);
		}
	}

	private void OnQuestDestroyed(DestroyQuestEvent evt)
	{
		SettingsGA.SetCustomArea(string.Empty);
	}

	private void OnQuestSuccess(QuestSuccessEvent evt)
	{
		ScenarioMetadata md = TelneRenMain.CurrentLevel;
		if(md != null)
		{
			// Chapter 0 is handled as the uber run, whose result goes to the TelneRenUber stats
			// and the UberEnd scene. Other chapters record success and show the LevelEnd scene.
			if(TelneRenMain.CurrentLevel.chapterID != 0)
			{
				API.Design.NewEvent("level:end:success:" + md.LevelName, Time.timeSinceLevelLoad);
				TelneRenMain.currentLevelSuccess = true;
				// The callout is flagged when level 1 is won in story mode and the squad has no
				// story record for it yet. This check runs before SaveProgress submits the result.
				if(md.levelID == 1 && TelneRenState.Instance.squad.GetLevel(md.chapterID, md.levelID, GameMode.Story) == null && TelneRenMain.gameMode == GameMode.Story)
				{
					TelneRenMain.Instance.showAMCallout = true;
				}
				SaveProgress(md);
				StartCoroutine(LoadLevelEndScene());
			}
			else
			{
				API.Design.NewEvent("level:end:success:" + md.LevelName, Time.timeSinceLevelLoad);
				// In the uber path, progress is sent to the backend only when an account and squad
				// are loaded.
				if(TelneRenState.Instance.IsSquadLoaded)
				{
					SaveProgress(md);
				}
				TelneRenUber.Instance.UpdateSavedStats(true);
				Application.LoadLevelAsync("UberEnd");
			}
		}
		else if(!Application.isEditor)
		{
			Debug.LogError("Quest success - unknown error, current level metadata is null!");
		}
	}
	
	private void OnQuestFailed(QuestFailedEvent evt)
	{
		ScenarioMetadata md = TelneRenMain.CurrentLevel;
		if(md != null)
		{
			API.Design.NewEvent("level:end:failed:" + TelneRenMain.CurrentLevel.LevelName, Time.timeSinceLevelLoad);
			TelneRenMain.currentLevelSuccess = false;
			StartCoroutine(LoadLevelEndScene());
		}
		else if(!Application.isEditor)
		{
			Debug.LogError("Quest failed - unknown error, current level metadata is null!");
		}
	}
	
	private void OnBlockEngineUpdate(BlockEngineUpdateEvent evt)
	{
		numBlocks++;
		if(numBlocks > 0)
		{
			IsBlocked = true;
		}
	}
	
	private void OnUnblockEngineUpdate(UnblockEngineUpdateEvent evt)
	{
		numBlocks--;
		if(numBlocks <= 0)
		{
			IsBlocked = false;
		}
	}

	private void SaveProgress(ScenarioMetadata md)
	{
		// A squad id of "-1" marks that there is no active squad, which is the same test
		// IsSquadLoaded uses.
		if(state.squad.id != "-1")
		{
			SaveProgressForSquad(md, state.squad);
		}
		else
		{
			Debug.LogError("User does not have an active squad! Can't save progress");
		}
	}

	private void SaveProgressForSquad(ScenarioMetadata md, TelneRen.Backend.VO.Squad squad)
	{
		int xpEarned = LevelStatistics.EarnedXP;

		// Each call submits one level result: the earned XP, plus this level's medals and mode,
		// for the given chapter.
		TelneRen.Backend.VO.UpdateChapterProgress update = new TelneRen.Backend.VO.UpdateChapterProgress(md.chapterID, squad.id, xpEarned, null);
		update.levels.Add(new TelneRen.Backend.VO.Level(md.levelID, LevelStatistics.Medals, LevelStatistics.Mode));
		
		TelneRen.Backend.DataService.Instance.UpdateChapterProgress(update, delegate(TelneRen.Backend.VO.GenericError error, TelneRen.Backend.VO.SquadChapterProgress response) {
			// Runs when the backend replies. On success, the squad's XP and level progress are
			// taken from the server response and the level's earnable units are added. On error,
			// only a log entry is written.
			if (error == null)
			{
				squad.xp = response.xp;
				squad.UpdateLevelProgress(md.chapterID, response.levels, false);
				AddUnitsToSquad(md.earnableUnits);
			}
			else
			{
				Debug.LogError(error);
			}
		});
	}
	
	private void AddUnitsToSquad(System.Collections.Generic.IEnumerable<string> earnableUnits)
	{
		// Each unit is resolved by id and added only when the squad lacks it, so replaying a level
		// adds no duplicate units.
		foreach (string unitID in earnableUnits)
		{
			AssetUnit unit = TelneRenAsset.GetUnit(unitID);
			if (!state.squad.HasUnit(unit))
			{
				state.squad.AddUnit(unit);
			}
		}
	}

	private System.Collections.IEnumerator LoadLevelEndScene()
	{
		// Loading priority is raised only while waiting for LevelEnd to become streamable. It is
		// lowered again before the scene is added on top of the current one.
		Application.backgroundLoadingPriority = ThreadPriority.High;
		while(!Application.CanStreamedLevelBeLoaded("LevelEnd"))
		{
			yield return null;
		}
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		Application.LoadLevelAdditive("LevelEnd");
	}
}
