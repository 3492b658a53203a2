/*
 * Holds shared level and editor state: static members track the current level, game mode and a
 * cached music player, and instance members hold the map or scenario being edited. On load it
 * removes the scene's Main Camera. In play mode it adds the HUD unless a map is being edited and
 * spawns the TelneRenGame object, while in the editor it recreates the TelneRenEdit object and
 * reapplies the edit mode. ChangeEditMode is the single path between modes, sending a destroy
 * event for the mode left and a create event for the mode entered, and the Edit and Create methods
 * load or build their data before calling it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TelneRenMain : MonoBehaviour
{
	public enum EditMode
	{
		NoEdit,
		EditMap,
		EditScenario,
		/// <summary>
		/// Play has the same value as NoEdit, so the NoEdit switch cases also cover Play.
		/// </summary>
		Play = NoEdit
	}
	
	private const string DefaultMapTextureName = "hex_map_newsize01";
	private const string DefaultTargetIndicatorTextureName = "selection_ring";
	private const string DefaultCanMoveIndicatorTextureName = "move_hex";
	private const string DefaultCanExtraMoveIndicatorTextureName = "extra_move_hex";
	private const string DefaultCanAttackIndicatorTextureName = "attack_hex";
	private const string DefaultCanTriggerIndicatorTextureName = "trigger_hex";
	private const string DefaultNotTraversableIndicatorTextureName = "not_traversable_hex";
	private const string DefaultNotLOSIndicatorTextureName = "not_los_hex";
	
	public Map map;
	public Scenario scenario;
	public EditMode editMode;
	public Texture mapTexture;
	public Texture targetIndicatorTexture;
	public Texture canMoveIndicatorTexture;
	public Texture canExtraMoveIndicatorTexture;
	public Texture canAttackIndicatorTexture;
	public Texture canTriggerIndicatorTexture;
	public Texture notTraversableIndicatorTexture;
	public Texture notLOSIndicatorTexture;
	
	public bool showAMCallout = false;

	public bool loadTelneRenEdit = true;

	public static Portrait portraitData;

	public static bool currentLevelSuccess = false;
	
	static ScenarioMetadata		currentLevel; 

	/// <summary>
	/// Changed only through SetNextLevel, ResetProgress and NextLevel. Null means no level is
	/// selected or the last level had no successor.
	/// </summary>
	public static ScenarioMetadata	CurrentLevel { 
		get { return currentLevel; }
	}
	
	static MusicPlayer			musicPlayer;
	public  static MusicPlayer	MusicPlayer { 
		get {
			// The player is looked up once and cached. A destroyed player compares equal to null
			// in Unity, so a later call searches again.
			if(musicPlayer == null)
			{
				musicPlayer = FindObjectOfType(typeof(MusicPlayer)) as MusicPlayer;
			}
			return musicPlayer;
		}
	}
	
	public static void ResetProgress()
	{
		SetNextLevel("Level 1-1", "Story Mode");
	}
	
	public static void NextLevel()
	{
		if(currentLevel == null)
		{
			return;
		}
		// set to next level
		if(!string.IsNullOrEmpty(currentLevel.nextMapName) && !string.IsNullOrEmpty(currentLevel.nextScenarioName))
		{
			currentLevel = TelneRenAsset.LoadScenarioMetadata(currentLevel.nextMapName, currentLevel.nextScenarioName);
		}
		else
		{
			currentLevel = null;
		}
	}
	
	public static void SetNextLevel(string mapName, string scenarioName)
	{
		currentLevel = TelneRenAsset.LoadScenarioMetadata(mapName, scenarioName);
	}
	
	public static ScenarioMetadata lastLevel;
	public static List<AssetUnit> adventureModeUnits;
	public static GameMode gameMode;
	
	// returns the TelneRenMain instance
	public static TelneRenMain Instance
	{
		get
		{
			// Each access searches the scene by name and creates a new TelneRenMain object when
			// none is found.
			GameObject telneRenMain = GameObject.Find("TelneRenMain");
			if (telneRenMain == null)
			{
				telneRenMain = new GameObject("TelneRenMain", typeof(TelneRenMain));
				return telneRenMain.GetComponent<TelneRenMain>();
			}
			else
			{
				return telneRenMain.GetComponent<TelneRenMain>();
			}
		}
	}

	public Map Map
	{
		get
		{
			// Map and Scenario return their field only in the matching edit mode, and return null
			// otherwise even when the field is set.
			if (editMode == EditMode.EditMap)
                return map;
            else
                return null;
		}
	}
	
	public Scenario Scenario
	{
		get
		{
			if (editMode == EditMode.EditScenario)
                return scenario;
            else
                return null;
		}
	}

	/// <summary>
	/// This function is called when the script instance is being loaded.
	/// </summary>
	private void Awake()
	{
		portraitData = new Portrait();

		if (Application.isPlaying) {
			// Destroy is allowed only while playing, which is why edit mode uses DestroyImmediate
			// instead.
			Destroy(GameObject.Find("Main Camera"));
			if (editMode != EditMode.EditMap)
			{
				Instantiate (TelneRenCache.Load<GameObject>("GUI/Prefabs/HUD"));
			}
		}
		else
			DestroyImmediate(GameObject.Find("Main Camera"));
	}
		
	/// <summary>
	/// This function is called when the object becomes enabled and active.
	/// </summary>
	private void OnEnable()
	{
		bool isPlaying = Application.isPlaying;
		if(isPlaying)
		{
			new GameObject("TelneRenGame", typeof(TelneRenGame));
		}
		else
		{
			// Any old editor object is removed first, so re-enabling in the editor never leaves
			// two TelneRenEdit objects.
			DestroyImmediate(GameObject.Find("TelneRenEdit"));
			if (loadTelneRenEdit)
			{
				new GameObject("TelneRenEdit", typeof(TelneRenEdit));
				// Passing the current mode sends both the destroy and the create event for that
				// mode, which rebuilds the editor view of the map or scenario.
				ChangeEditMode(editMode);
			} 	
		}
	}
	
	public void ChangeEditMode(EditMode newMode)
	{
		// dispatch events based on what state we've finished
		switch(editMode)
		{
		case EditMode.NoEdit:
			break;
		case EditMode.EditMap:
			EventManager.Instance.SendEvent(new DestroyMapEvent());
			break;
		case EditMode.EditScenario:
			EventManager.Instance.SendEvent(new DestroyScenarioEvent());
			break;
		}
		
		// dispatch events based on what state we want to go into
		switch(newMode)
		{
		case EditMode.NoEdit:
			map = null;
			scenario = null;
			break;
		case EditMode.EditMap:
			scenario = null;
			EventManager.Instance.SendEvent(new CreateMapEvent(map));
			break;
		case EditMode.EditScenario:
			// Entering scenario editing clears map, so the map loaded by CreateScenario is
			// reachable only through the scenario built on it.
			map = null;
			EventManager.Instance.SendEvent(new CreateScenarioEvent(scenario));
			break;
		}
		
		editMode = newMode;
	}

	public void EditMap(string mapName)
	{
		map = TelneRenAsset.LoadMap(mapName);
		ChangeEditMode(EditMode.EditMap);
	}

	public void EditScenario(string mapName, string scenarioName)
	{
		scenario = TelneRenAsset.LoadScenario(mapName, scenarioName);
		ChangeEditMode(EditMode.EditScenario);
	}
	
	public void CreateMap(float scale, float step, int width, int height)
	{
		map = new Map(scale, step, width, height);
		ChangeEditMode(EditMode.EditMap);
	}

	public void CreateScenario(string mapName)
	{
		map = TelneRenAsset.LoadMap(mapName);
		scenario = new Scenario();
		scenario.LoadMap(map);
		ChangeEditMode(EditMode.EditScenario);
	}
}
