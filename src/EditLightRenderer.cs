/*
 * Mirrors the lights and light probe groups of a map's or scenario's LightData as child
 * GameObjects. Each object holds a Unity Light or LightProbeGroup plus an entity component
 * initialised from its data record. Create events call Init, which spawns the default lighting's
 * lights and, when a "Default" lightmapping exists, its probe groups. Destroy events call DeInit,
 * which destroys them all and drops the data reference. Add, update and remove events act on
 * single objects by ID, and update and remove ignore unknown IDs.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public sealed class EditLightRenderer : MonoBehaviour
{
  // References
  private LightData lightData;

  /// <summary>
  /// Keyed by light id and probe group id; AddLight and AddProbeGroup use Dictionary.Add, so a
  /// repeated id throws.
  /// </summary>
  public Dictionary<int, GameObject> lightObjects = new Dictionary<int, GameObject>();
  public Dictionary<int, GameObject> probeGroupObjects = new Dictionary<int, GameObject>();

  // Unity event methods
  private void OnEnable()
  {
    EventManager em = EventManager.Instance;
    em.AddListener<CreateMapEvent>(OnCreateMap);
    em.AddListener<DestroyMapEvent>(OnDestroyMap);

    em.AddListener<CreateScenarioEvent>(OnCreateScenario);
    em.AddListener<DestroyScenarioEvent>(OnDestroyScenario);

    em.AddListener<PreSaveMapEvent>(OnPreSaveMap);

    em.AddListener<AddLightEvent>(OnAddLight);
    em.AddListener<RemoveLightEvent>(OnRemoveLight);
    em.AddListener<UpdateLightEvent>(OnUpdateLight);
    em.AddListener<AddLightProbeGroupEvent>(OnAddProbeGroup);
    em.AddListener<UpdateLightProbeGroupEvent>(OnUpdateProbeGroup);
    em.AddListener<RemoveLightProbeGroupEvent>(OnRemoveProbeGroup);
  }

  private void OnDisable()
  {
    EventManager em = EventManager.Instance;
    em.RemoveListener<CreateMapEvent>(OnCreateMap);
    em.RemoveListener<DestroyMapEvent>(OnDestroyMap);

    em.RemoveListener<CreateScenarioEvent>(OnCreateScenario);
    em.RemoveListener<DestroyScenarioEvent>(OnDestroyScenario);

    em.RemoveListener<PreSaveMapEvent>(OnPreSaveMap);

    em.RemoveListener<AddLightEvent>(OnAddLight);
    em.RemoveListener<RemoveLightEvent>(OnRemoveLight);
    em.RemoveListener<UpdateLightEvent>(OnUpdateLight);
    em.RemoveListener<AddLightProbeGroupEvent>(OnAddProbeGroup);
    em.RemoveListener<UpdateLightProbeGroupEvent>(OnUpdateProbeGroup);
    em.RemoveListener<RemoveLightProbeGroupEvent>(OnRemoveProbeGroup);
  }

  // Init
  private void Init(LightData lightData)
  {
    this.lightData = lightData;

    {
      // Init Lighting
      LightingInstance defaultLighting = lightData.GetDefaultLighting();
      foreach (var light in defaultLighting.lights)
      {
        AddLight(light);
      }
    }

    {
      // Init Lightmapping
      var defaultLightmapping = lightData.GetLightmapping("Default");
      // GetLightmapping returns null when no "Default" lightmapping is found; then no settings are
      // loaded and no probe groups are created.
      if (defaultLightmapping != null)
      {
        LoadLightmapSettings(defaultLightmapping);

        foreach (var probeGroup in defaultLightmapping.probeGroups)
        {
          AddProbeGroup(probeGroup);
        }
      }
    }
  }

  private void DeInit()
  {
    foreach (var lightObj in lightObjects.Values)
    {
      GameObject.DestroyImmediate(lightObj);
    }
    lightObjects.Clear();

    foreach (var probeGroupObj in probeGroupObjects.Values)
    {
      GameObject.DestroyImmediate(probeGroupObj);
    }
    probeGroupObjects.Clear();

    // Dropping the reference last means OnPreSaveMap needs a fresh Init before it can run again.
    lightData = null;
  }

  // Event handlers

  private void OnCreateMap(CreateMapEvent evt)
  {
    Init(evt.map.lightData);
  }

  private void OnCreateScenario(CreateScenarioEvent evt)
  {
    Init(evt.scenario.lightData);
  }

  private void OnDestroyMap(DestroyMapEvent evt)
  {
    DeInit();
  }

  private void OnDestroyScenario(DestroyScenarioEvent evt)
  {
    DeInit();
  }

  private void OnAddLight(AddLightEvent evt)
  {
    AddLight(evt.light);
  }

  private void OnRemoveLight(RemoveLightEvent evt)
  {
    RemoveLight(evt.lightID);
  }

  private void OnUpdateLight(UpdateLightEvent evt)
  {
    UpdateLight(evt.lightID);
  }

  private void OnAddProbeGroup(AddLightProbeGroupEvent evt)
  {
    AddProbeGroup(evt.probeGroup);
  }

  private void OnUpdateProbeGroup(UpdateLightProbeGroupEvent evt)
  {
    UpdateProbeGroup(evt.probeGroupID);
  }

  private void OnRemoveProbeGroup(RemoveLightProbeGroupEvent evt)
  {
    RemoveProbeGroup(evt.probeGroupID);
  }

  private void OnPreSaveMap(PreSaveMapEvent evt)
  {
    // Update light entities
    foreach (var lightObj in lightObjects.Values)
    {
      // A GameObject destroyed outside this class still sits in the dictionary, but Unity's
      // overloaded == makes it compare equal to null, so it is skipped.
      if (lightObj != null)
      {
        var lightEntity = lightObj.GetComponent<LightEntity>();
        lightEntity.UpdateLight();
      }
    }

    // Update light probe group entities
    foreach (var probeGroupObj in probeGroupObjects.Values)
    {
      if (probeGroupObj != null)
      {
        var probeGroupEntity = probeGroupObj.GetComponent<LightProbeGroupEntity>();
        probeGroupEntity.UpdateProbeGroup();
      }
    }

    // Update lightmapping data
    var lightmapping = lightData.GetDefaultLightmapping();
    SaveLightmapSettings(lightmapping);
  }

  // Light methods

  private void AddLight(MMLight light)
  {
    var lightObj = new GameObject();
    // The name is built from the light's id and type.
    lightObj.name = string.Format("Light_{0}_{1}", light.id, light.type);

    lightObj.transform.parent = transform;

    // The Light component is added before the LightEntity is created and initialised from the data
    // record.
    lightObj.AddComponent<Light>();
    var lightEntity = lightObj.AddComponent<LightEntity>();
    lightEntity.Init(light);
    //
    lightObjects.Add(light.id, lightObj);
  }

  private void UpdateLight(int lightID)
  {
    GameObject lightObj;
    if (lightObjects.TryGetValue(lightID, out lightObj))
    {
      var lightEntity = lightObj.GetComponent<LightEntity>();
      lightEntity.UpdateLight();
    }
  }

  private void RemoveLight(int lightID)
  {
    GameObject lightObj;
    if (lightObjects.TryGetValue(lightID, out lightObj))
    {
      GameObject.DestroyImmediate(lightObj);

      lightObjects.Remove(lightID);
    }
  }

  private void AddProbeGroup(MMLightProbeGroup probeGroup)
  {
    var probeGroupObj = new GameObject();
    probeGroupObj.name = string.Format("LightProbeGroup_{0}", probeGroup.id);

    probeGroupObj.transform.parent = transform;

    // Same order as AddLight: the Unity component first, then the entity that is initialised from
    // the data.
    probeGroupObj.AddComponent<LightProbeGroup>();
    var entity = probeGroupObj.AddComponent<LightProbeGroupEntity>();
    entity.Init(probeGroup);
    //
    probeGroupObjects.Add(probeGroup.id, probeGroupObj);
  }

  private void UpdateProbeGroup(int probeGroupID)
  {
    GameObject probeGroupObj;
    if (probeGroupObjects.TryGetValue(probeGroupID, out probeGroupObj))
    {
      var probeGroupEntity = probeGroupObj.GetComponent<LightProbeGroupEntity>();
      probeGroupEntity.UpdateProbeGroup();
    }
  }

  private void RemoveProbeGroup(int probeGroupID)
  {
    GameObject probeGroupObj;
    if (probeGroupObjects.TryGetValue(probeGroupID, out probeGroupObj))
    {
      GameObject.DestroyImmediate(probeGroupObj);

      probeGroupObjects.Remove(probeGroupID);
    }
  }

  private void LoadLightmapSettings(LightmappingInstance inst)
  {
  }

  private void SaveLightmapSettings(LightmappingInstance inst)
  {
  }
}
