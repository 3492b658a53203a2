/*
 * Saves maps, scenarios, dialogs, scenario metadata and a build artifact as LitJson text files
 * under Assets/Resources, and reads them back as TextAssets. Saves write to a file path built from
 * the map and scenario names. Loads go through TelneRenCache.Load with the matching resource path,
 * which has no extension; that call uses the cache component's path list when one exists and
 * Resources.Load otherwise. LoadScenario chains several loads: the map, then the type-hinted
 * scenario JSON, then the dialog and metadata that sit beside it. TelneRenCache.Init is a
 * coroutine that loads the "Cache" scene additively; until it has run, loads log a warning and
 * fall back to Resources.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Xml.Serialization;

using LitJson;

public static class TelneRenAsset
{
  /// <summary>
  /// Each FULL_PATH is a writable file path ending in .txt, and its RESOURCE_PATH twin is the same
  /// file relative to Resources without the extension. For example, map "Forest" saves to
  /// Assets/Resources/Maps/Forest.map.txt and loads as Maps/Forest.map. Changing one of a pair
  /// without the other breaks the save/load round trip.
  /// </summary>
  private const string MAP_FULL_PATH = "Assets/Resources/Maps/{0}.map.txt";
  private const string SCENARIO_FULL_PATH = "Assets/Resources/Maps/{0}/{1}.scenario.txt";
  private const string SCENARIO_METADATA_FULL_PATH = "Assets/Resources/Maps/{0}/{1}.scenario-metadata.txt";
  private const string DIALOG_FULL_PATH = "Assets/Resources/Maps/{0}/{1}.dialog.txt";
  private const string BUILD_FULL_PATH = "Assets/Resources/build.artifact.txt";
  private const string MAP_RESOURCE_PATH = "Maps/{0}.map";
  private const string SCENARIO_RESOURCE_PATH = "Maps/{0}/{1}.scenario";
  private const string SCENARIO_METADATA_RESOURCE_PATH = "Maps/{0}/{1}.scenario-metadata";
  private const string DIALOG_RESOURCE_PATH = "Maps/{0}/{1}.dialog";
  private const string BUILD_RESOURCE_PATH = "build.artifact";

  /// <summary>
  /// Runs once before the first use of any static member, so every Save and Load call sees these
  /// registrations. The exporter/importer pairs let LitJson write and read Unity structs through
  /// UnityJsonMapper.
  /// </summary>
  static TelneRenAsset()
  {
    JsonMapper.RegisterExporter<Vector2>(UnityJsonMapper.ToJson);
    JsonMapper.RegisterImporter<JsonData, Vector2>(UnityJsonMapper.ToVector2);
    JsonMapper.RegisterExporter<Vector3>(UnityJsonMapper.ToJson);
    JsonMapper.RegisterImporter<JsonData, Vector3>(UnityJsonMapper.ToVector3);
    JsonMapper.RegisterExporter<Vector4>(UnityJsonMapper.ToJson);
    JsonMapper.RegisterImporter<JsonData, Vector4>(UnityJsonMapper.ToVector4);
    JsonMapper.RegisterExporter<Quaternion>(UnityJsonMapper.ToJson);
    JsonMapper.RegisterImporter<JsonData, Quaternion>(UnityJsonMapper.ToQuaternion);
    JsonMapper.RegisterExporter<Color>(UnityJsonMapper.ToJson);
    JsonMapper.RegisterImporter<JsonData, Color>(UnityJsonMapper.ToColor);

    // Registers a factory for each concrete condition, reaction and encounter type that scenario
    // JSON can name through type hints. LitJson builds those types through each type's Create.
    JsonMapper.RegisterFactory<ChangeOwnerReaction>(ChangeOwnerReaction.Create);
    JsonMapper.RegisterFactory<DestroyUnitReaction>(DestroyUnitReaction.Create);
    JsonMapper.RegisterFactory<DialogReaction>(DialogReaction.Create);
    JsonMapper.RegisterFactory<EnableReaction>(EnableReaction.Create);
    JsonMapper.RegisterFactory<DisableReaction>(DisableReaction.Create);
    JsonMapper.RegisterFactory<EnterHexCondition>(EnterHexCondition.Create);
    JsonMapper.RegisterFactory<FinishDialogueCondition>(FinishDialogueCondition.Create);
    JsonMapper.RegisterFactory<GeneratorCondition>(GeneratorCondition.Create);
    JsonMapper.RegisterFactory<GeneratorReaction>(GeneratorReaction.Create);
    JsonMapper.RegisterFactory<HealUnitReaction>(HealUnitReaction.Create);
    JsonMapper.RegisterFactory<ShowInterstitialReaction>(ShowInterstitialReaction.Create);
    JsonMapper.RegisterFactory<LeaveHexCondition>(LeaveHexCondition.Create);
    JsonMapper.RegisterFactory<SystemCondition>(SystemCondition.Create);
    JsonMapper.RegisterFactory<LevelClearReaction>(LevelClearReaction.Create);
    JsonMapper.RegisterFactory<LevelStartCondition>(LevelStartCondition.Create);
    JsonMapper.RegisterFactory<TurnStartCondition>(TurnStartCondition.Create);
    JsonMapper.RegisterFactory<MedalReaction>(MedalReaction.Create);
    JsonMapper.RegisterFactory<MusicEventReaction>(MusicEventReaction.Create);
    JsonMapper.RegisterFactory<PlayAnimationReaction>(PlayAnimationReaction.Create);
    JsonMapper.RegisterFactory<ScreenShakeReaction>(ScreenShakeReaction.Create);
    JsonMapper.RegisterFactory<PlaySoundReaction>(PlaySoundReaction.Create);
    JsonMapper.RegisterFactory<LineOfSightReaction>(LineOfSightReaction.Create);
    JsonMapper.RegisterFactory<AOEDamageReaction>(AOEDamageReaction.Create);
    JsonMapper.RegisterFactory<MoveToReaction>(MoveToReaction.Create);
    JsonMapper.RegisterFactory<SpawnUnitReaction>(SpawnUnitReaction.Create);
    JsonMapper.RegisterFactory<EncounterReaction>(EncounterReaction.Create);
    JsonMapper.RegisterFactory<SendMessageReaction>(SendMessageReaction.Create);
    JsonMapper.RegisterFactory<CameraTargetReaction>(CameraTargetReaction.Create);
    JsonMapper.RegisterFactory<WakeupReaction>(WakeupReaction.Create);
    JsonMapper.RegisterFactory<PoisonCloudReaction>(PoisonCloudReaction.Create);
    JsonMapper.RegisterFactory<SmokeCloudReaction>(SmokeCloudReaction.Create);
    JsonMapper.RegisterFactory<ToggleSwitchCondition>(ToggleSwitchCondition.Create);
    JsonMapper.RegisterFactory<TraverseReaction>(TraverseReaction.Create);
    JsonMapper.RegisterFactory<UnitDestroyCondition>(UnitDestroyCondition.Create);
    JsonMapper.RegisterFactory<UnitSpawnCondition>(UnitSpawnCondition.Create);
    JsonMapper.RegisterFactory<UnitFinishAnimationCondition>(UnitFinishAnimationCondition.Create);
    JsonMapper.RegisterFactory<FrenzyEncounter>(FrenzyEncounter.Create);
    JsonMapper.RegisterFactory<TerminaEncounter>(TerminaEncounter.Create);
    JsonMapper.RegisterFactory<WormEncounter>(WormEncounter.Create);
    JsonMapper.RegisterFactory<FrankieEncounter>(FrankieEncounter.Create);
    JsonMapper.RegisterFactory<EndTurnReaction>(EndTurnReaction.Create);
    JsonMapper.RegisterFactory<ForceSpecialAbilityReaction>(ForceSpecialAbilityReaction.Create);
    JsonMapper.RegisterFactory<RewardXPReaction>(RewardXPReaction.Create);
    JsonMapper.RegisterFactory<AttackReaction>(AttackReaction.Create);
    JsonMapper.RegisterFactory<WaitReaction>(WaitReaction.Create);
    JsonMapper.RegisterFactory<WormWebReaction>(WormWebReaction.Create);
  }

  /// <summary>
  /// Called at the start of every load and the end of every save. Its body is empty, so these calls
  /// do not affect any result.
  /// </summary>
  private static void Refresh()
  {
  }

  /// <summary>
  /// Writes the map as plain JSON with no type hints, replacing any existing file. A null map is
  /// logged and skipped. PreSaveMapEvent is sent before serialization starts.
  /// </summary>
  public static void SaveMap(Map map)
  {
    if (map == null)
    {
      Debug.LogError("Cannot save a null map");
      return;
    }
    EventManager.Instance.SendEvent(new PreSaveMapEvent());
    string fullPath = GetMapPath(map.name);
    try
    {
      // Unlike SaveScenario, this does not create the target directory. Any write failure,
      // including a missing folder, is caught and logged, and the caller gets no signal.
      using (StreamWriter outfile = new StreamWriter(fullPath))
      {
        var jsonWriter = new JsonWriter(outfile);
        JsonMapper.ToJson(map, jsonWriter);
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not save map " + fullPath);
      Debug.LogError(ex);
    }
    Refresh();
  }

  /// <summary>
  /// Returns null and logs an error when the asset is missing or the JSON fails to parse.
  /// </summary>
  public static Map LoadMap(string mapName)
  {
    Refresh();

    const bool useCompression = false;
    string resourceName = GetMapResource(mapName);

    Map map = null;
    TextAsset binAsset = TelneRenCache.Load<TextAsset>(resourceName);
    if (binAsset == null)
    {
      Debug.LogError("Could not load map asset " + resourceName);
      return null;
    }

    if (useCompression)
    {
      try
      {
        using (var input = new MemoryStream(binAsset.bytes))
        {
          using (var decompressor = new GZipStream(input, CompressionMode.Decompress))
          {
            using (var reader = new StreamReader(decompressor))
            {
              var jsonReader = new JsonReader(reader);
              map = JsonMapper.ToObject<Map>(jsonReader);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Debug.LogError("Could not parse map " + resourceName);
        Debug.LogError(ex);
      }
    }
    else
    {
      // Reads the map without type hinting, which matches SaveMap writing it without hints.
      JsonReader jsonReader = new JsonReader(binAsset.text);
      try
      {
        map = JsonMapper.ToObject<Map>(jsonReader);
      }
      catch(Exception ex)
      {
        Debug.LogError("Could not parse map " + resourceName);
        Debug.LogError(ex);
      }
    }
    return map;
  }

  /// <summary>
  /// Creates the Maps/&lt;map&gt; folder, then writes the scenario with type hints so that
  /// polymorphic condition and reaction objects record their type names. UseAssemblyQualifiedName
  /// false writes those names without assembly information. Dialog and metadata are saved after the
  /// scenario and share its try block, so a failed scenario write skips both.
  /// </summary>
  public static void SaveScenario(Scenario scenario)
  {
    if (scenario == null)
    {
      Debug.LogError("Cannot save a null scenario");
      return;
    }
    
    string fullPath = GetScenarioPath(scenario.mapName, scenario.name);
    try
    {
      Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
      using (StreamWriter outfile = new StreamWriter(fullPath))
      {
        var jsonWriter = new JsonWriter(outfile);
        jsonWriter.TypeHinting = true;
        jsonWriter.UseAssemblyQualifiedName = false;
        JsonMapper.ToJson(scenario, jsonWriter);
      }

      // Copies the scenario's names into the dialog, so the dialog file always lands beside this
      // scenario even if the dialog held other names.
      if (scenario.dialog != null)
      {
        scenario.dialog.mapName = scenario.mapName;
        scenario.dialog.scenarioName = scenario.name;
        SaveDialog(scenario.dialog);
      }

      if (scenario.metadata != null)
      {
        // The metadata keeps its own mapName and scenarioName, and those decide its path. They are
        // not synced here the way the dialog's names are. The directory already exists at this
        // point.
        SaveScenarioMetadata(scenario.metadata);
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not save scenario " + fullPath);
      Debug.LogError(ex);
    }
    Refresh();
  }

  /// <summary>
  /// Loads the map first and returns null if it fails, before the scenario asset is even read. It
  /// also returns null on a missing or unparseable scenario.
  /// </summary>
  public static Scenario LoadScenario(string mapName, string scenarioName)
  {
    Refresh();

    const bool useCompression = false;
    string resourceName = GetScenarioResource(mapName, scenarioName);

    Map map = LoadMap(mapName);
    if (map == null)
    {
      Debug.LogError("Could not load map for scenario " + resourceName);
      return null;
    }
    
    Scenario scenario = null;
    TextAsset binAsset = TelneRenCache.Load<TextAsset>(resourceName);
    if (binAsset == null)
    {
      Debug.LogError("Could not load scenario asset " + resourceName);
      return null;
    }

    if (useCompression)
    {
      try
      {
        using (var input = new MemoryStream(binAsset.bytes))
        {
          using (var decompressor = new GZipStream(input, CompressionMode.Decompress))
          {
            using (var reader = new StreamReader(decompressor))
            {
              var jsonReader = new JsonReader(reader);
              jsonReader.TypeHinting = true;
              scenario = JsonMapper.ToObject<Scenario>(jsonReader);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Debug.LogError("Could not parse scenario " + resourceName);
        Debug.LogError(ex);
        return null;
      }
    }
    else
    {
      JsonReader jsonReader = new JsonReader(binAsset.text);
      // Type hinting must match SaveScenario so that hinted objects are rebuilt through the
      // factories registered in the static constructor.
      jsonReader.TypeHinting = true;
      try
      {
        scenario = JsonMapper.ToObject<Scenario>(jsonReader);
      }
      catch(Exception ex)
      {
        Debug.LogError("Could not parse scenario " + resourceName);
        Debug.LogError(ex);
        return null;
      }
    }

    // scenario is non-null here because each parse failure above returns early.
    scenario.LoadMap(map);

    // A missing or unparseable dialog only logs a warning and leaves scenario.dialog null. The
    // scenario is still returned, and the same applies to metadata below.
    scenario.dialog = LoadDialog(mapName, scenarioName);
    if (scenario.dialog == null)
    {
      Debug.LogWarning("Could not load dialog for " + resourceName + ", either it is broken or does not exist, creating default dialog.  Re-save the scenario to remove this message");
    }

    scenario.metadata = LoadScenarioMetadata(mapName, scenarioName);
    if (scenario.metadata == null)
    {
      Debug.LogWarning("Could not load metadata for " + resourceName + ", either it is broken or does not exist.  Re-save the scenario to remove this message");
    }
    return scenario;
  }

  /// <summary>
  /// Calls ToCSharpData before writing, and LoadDialog calls ToUnityData after reading, so the two
  /// work as a pair around the JSON form. No directory is created here; when called from
  /// SaveScenario the folder already exists.
  /// </summary>
  public static void SaveDialog(DialogRoot dialog)
  {
    if (dialog == null)
    {
      Debug.LogError("Canno save null dialog");
      return;
    }
    dialog.ToCSharpData();
    string fullPath = GetDialogPath(dialog.mapName, dialog.scenarioName);
    try
    {
      using (StreamWriter outfile = new StreamWriter(fullPath))
      {
        var jsonWriter = new JsonWriter(outfile);
        JsonMapper.ToJson(dialog, jsonWriter);
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not save dialog " + fullPath);
      Debug.LogError(ex);
    }
    Refresh();
  }

  public static DialogRoot LoadDialog(string mapName, string scenarioName)
  {
    Refresh();

    string resourceName = GetDialogResource(mapName, scenarioName);

    DialogRoot dialog = null;
    TextAsset binAsset = TelneRenCache.Load<TextAsset>(resourceName);
    if (binAsset == null)
    {
      Debug.LogError("Could not load dialog asset " + resourceName);
      return null;
    }
    
    try
    {
      // If ToObject throws, dialog stays null. If only ToUnityData throws, the parsed dialog was
      // already assigned and is still returned.
      dialog = JsonMapper.ToObject<DialogRoot>(binAsset.text);
      dialog.ToUnityData();
    }
    catch(Exception ex)
    {
      Debug.LogError("Could not parse dialog " + resourceName);
      Debug.LogError(ex);
    }
    return dialog;
  }

  /// <summary>
  /// Writes plain JSON to the path taken from the metadata's own names. Like SaveDialog, it relies
  /// on the Maps/&lt;map&gt; folder already existing.
  /// </summary>
  public static void SaveScenarioMetadata(ScenarioMetadata metadata)
  {
    if (metadata == null)
    {
      Debug.LogError("Cannot save a null metadata");
      return;
    }
    string fullPath = GetScenarioMetadataPath(metadata.mapName, metadata.scenarioName);
    try
    {
      using (StreamWriter outfile = new StreamWriter(fullPath))
      {
        var jsonWriter = new JsonWriter(outfile);
        JsonMapper.ToJson(metadata, jsonWriter);
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not save scenario metadata " + fullPath);
      Debug.LogError(ex);
    }
    Refresh();
  }

  public static ScenarioMetadata LoadScenarioMetadata(string mapName, string scenarioName)
  {
    Refresh();

    string resourceName = GetScenarioMetadataResource(mapName, scenarioName);

    ScenarioMetadata metadata = null;
    TextAsset binAsset = TelneRenCache.Load<TextAsset>(resourceName);
    if (binAsset == null)
    {
      Debug.LogError("Could not load asset for scenario metadata " + resourceName);
      return null;
    }
    
    try
    {
      // A parse failure leaves metadata null, and the error is logged.
      metadata = JsonMapper.ToObject<ScenarioMetadata>(binAsset.text);
    }
    catch(Exception ex)
    {
      Debug.LogError("Could not parse scenario metadata " + resourceName);
      Debug.LogError(ex);
    }
    return metadata;
  }

  /// <summary>
  /// Always writes to the single fixed build artifact path, replacing the previous file.
  /// </summary>
  public static void SaveBuildArtifact(BuildArtifact artifact)
  {
    if (artifact == null)
    {
      Debug.LogError("Cannot save null build artifact " + BUILD_FULL_PATH);
      return;
    }
    try
    {
      using (StreamWriter outfile = new StreamWriter(BUILD_FULL_PATH))
      {
        var jsonWriter = new JsonWriter(outfile);
        JsonMapper.ToJson(artifact, jsonWriter);
      }
    }
    catch (Exception ex)
    {
      Debug.LogError("Could not save build artifact " + BUILD_FULL_PATH);
      Debug.LogError(ex);
    }
    Refresh();
  }

  /// <summary>
  /// Unlike the other loaders, a missing artifact returns null without logging. Only a parse
  /// failure is reported.
  /// </summary>
  public static BuildArtifact LoadBuildArtifact()
  {
    Refresh();

    string resourceName = BUILD_RESOURCE_PATH;

    BuildArtifact artifact = null;
    TextAsset binAsset = TelneRenCache.Load<TextAsset>(resourceName);
    if (binAsset == null)
    {
      return null;
    }
    
    try
    {
      artifact = JsonMapper.ToObject<BuildArtifact>(binAsset.text);
    }
    catch(Exception ex)
    {
      Debug.LogError("Could not parse build artifact " + resourceName);
      Debug.LogError(ex);
    }
    return artifact;
  }

  /// <summary>
  /// Each call goes through AssetUnits.Create. Both GetUnit overloads call this on every lookup
  /// rather than keeping a reference here.
  /// </summary>
  public static AssetUnits GetUnits()
  {
    return AssetUnits.Create();
  }

  public static AssetUnit GetUnit(int id)
  {
    return GetUnits().GetUnit(id);
  }

  public static AssetUnit GetUnit(string name)
  {
    return GetUnits().GetUnit(name);
  }

  // Helper functions

  private static string GetMapPath(string mapName)
  {
    // Fills {0} with the map name; the scenario helpers below also fill {1} with the scenario
    // name.
    return string.Format(MAP_FULL_PATH, mapName);
  }

  private static string GetMapResource(string mapName)
  {
    return string.Format(MAP_RESOURCE_PATH, mapName);
  }
  
  private static string GetScenarioPath(string mapName, string scenarioName)
  {
    return string.Format(SCENARIO_FULL_PATH, mapName, scenarioName);
  }

  private static string GetScenarioResource(string mapName, string scenarioName)
  {
    return string.Format(SCENARIO_RESOURCE_PATH, mapName, scenarioName);
  }
  
  private static string GetScenarioMetadataPath(string mapName, string scenarioName)
  {
    return string.Format(SCENARIO_METADATA_FULL_PATH, mapName, scenarioName);
  }

  private static string GetScenarioMetadataResource(string mapName, string scenarioName)
  {
    return string.Format(SCENARIO_METADATA_RESOURCE_PATH, mapName, scenarioName);
  }

  private static string GetDialogPath(string mapName, string scenarioName)
  {
    return string.Format(DIALOG_FULL_PATH, mapName, scenarioName);
  }

  private static string GetDialogResource(string mapName, string scenarioName)
  {
    return string.Format(DIALOG_RESOURCE_PATH, mapName, scenarioName);
  }

}

/// <summary>
/// Holds preloaded resources in two serialized parallel lists and exposes them through a static
/// instance. Init loads the scene that carries this component; Load serves lookups from it or falls
/// back to Resources.
/// </summary>
[ExecuteInEditMode]
public sealed class TelneRenCache : MonoBehaviour
{
  /// <summary>
  /// True only while Init is running. It blocks a second concurrent Init, keeps Deinit from
  /// destroying the instance mid-load, and makes IsLoaded false.
  /// </summary>
  private static bool isLoading;
  private static TelneRenCache instance;
  /// <summary>
  /// Parallel to paths: cache[i] is the object for paths[i]. GetResource relies on both lists
  /// having the same order and length.
  /// </summary>
  [SerializeField] private List<UnityEngine.Object> cache = new List<UnityEngine.Object>();
  [SerializeField] private List<string> paths = new List<string>();
  /// <summary>
  /// Only messages with level &lt;= 3 are printed. The Init and Deinit traces at levels 4 and 5 are
  /// therefore silent, and the cache-miss message at level 3 is shown.
  /// </summary>
  private static int debugLevel = 3;
  
  public static bool IsLoaded
  {
    // True when not loading and either an instance exists or the "Game" scene can be streamed. For
    // example, with no instance but "Game" available, IsLoaded is true and Init does nothing.
    get { return isLoading == false && (instance || Application.CanStreamedLevelBeLoaded("Game")); }
  }

  /// <summary>
  /// Any component that wakes sets itself as the static instance, so the last one to run Awake
  /// wins.
  /// </summary>
  private void Awake()
  {
    instance = this;
    DontDestroyOnLoad(this.gameObject);
  }

  /// <summary>
  /// Must be driven as a coroutine. It polls once per frame until "Cache" is streamable, loads it
  /// additively, and waits one more frame before finding the component.
  /// </summary>
  public static IEnumerator Init()
  {
    DebugLog(5, "MMC request init");
    if (isLoading == false && !IsLoaded)
    {
      isLoading = true;
      DebugLog(5, "MMC About to stream Cache scene");
      // We need to wait for this scene to be available before we can load it
      while (Application.CanStreamedLevelBeLoaded("Cache") == false)
      {
        DebugLog(4, "MMC Streaming Cache scene...");
        yield return null;
      }
      DebugLog(5, "MMC Loading Cache scene");
      yield return Application.LoadLevelAdditiveAsync("Cache");
      yield return null;
      DebugLog(5, "MMC level loaded");

      // Requires an object named "TelneRenCache" in the "Cache" scene that carries this component.
      // It is kept across later scene loads.
      instance = GameObject.Find("TelneRenCache").GetComponent<TelneRenCache>();
      DontDestroyOnLoad(instance.gameObject);

      isLoading = false;
      DebugLog(5, "MMC done init");
    }
  }

  /// <summary>
  /// Destroys the instance only when no Init is in progress. UnloadUnusedAssets runs either way, so
  /// the coroutine always yields at least once.
  /// </summary>
  public static IEnumerator Deinit()
  {
    DebugLog(5, "MMC request deinit");
    if (isLoading == false)
    {
      if (instance)
      {
        DebugLog(5, "MMC deinit");
        Destroy(instance.gameObject);
        instance = null;
      }
    }
    // this can be hella slow but we don't really care right now
    yield return Resources.UnloadUnusedAssets();
    DebugLog(5, "MMC done deinit");
  }

  /// <summary>
  /// Loading before the cache is ready only warns, then continues. The "as T" cast yields null when
  /// the stored object is of a different type. Without an instance, every call warns and goes
  /// straight to Resources.Load.
  /// </summary>
  public static T Load<T>(string resourcePath) where T : UnityEngine.Object
  {
    if (isLoading || !IsLoaded)
    {
      Debug.LogWarning(String.Format("MMC attempting to load resource {0} before cache has finished loading.", resourcePath));
    }
    if (instance)
    {
      DebugLog(4, "MMC loading {0} from cache", resourcePath);
      return instance.GetResource(resourcePath) as T;
    }
    else
    {
      DebugLog(4, "MMC loading {0} from Resources", resourcePath);
      Debug.LogWarning("Requested object is not in the main cache: " + resourcePath);
      return Resources.Load(resourcePath) as T;
    }
  }

  private UnityEngine.Object GetResource(string resourcePath)
  {
    // IndexOf is a linear scan that returns the first match if a path is listed twice. A miss
    // falls back to Resources.Load, so assets missing from the list still load if they exist under
    // Resources.
    int index = paths.IndexOf(resourcePath);
    if (index >= 0)
    {
      DebugLog(4, "MMC loaded [{0}] [{1}]", resourcePath, cache[index]);
      return cache[index];
    }
    else
    {
      DebugLog(3, "MMC no cached object for [{0}]. Attempting Resource.Load", resourcePath);
      return Resources.Load(resourcePath);
    }
  }

  /// <summary>
  /// string.Format runs only when the level passes, so suppressed messages are never formatted.
  /// </summary>
  private static void DebugLog(int level, string message, params object[] formatParams)
  {
    if (level <= debugLevel)
    {
      Debug.Log(string.Format(message, formatParams));
    }
  }
}

/// <summary>
/// Has no members. The RequireComponent attributes make Unity add the seven edit renderers
/// alongside it and keep them from being removed while it is present.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(EditWaypointRenderer))]
[RequireComponent(typeof(EditUnitRenderer))]
[RequireComponent(typeof(EditGeneratorRenderer))]
[RequireComponent(typeof(EditHexRenderer))]
[RequireComponent(typeof(EditLayerRenderer))]
[RequireComponent(typeof(EditLightRenderer))]
[RequireComponent(typeof(EditPropRenderer))]
public sealed class TelneRenEdit : MonoBehaviour
{
}
