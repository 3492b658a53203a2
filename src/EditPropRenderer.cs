/*
 * Instantiates a GameObject for each prop in the loaded map's or scenario's PropData, attaches a
 * PropEntity and stores the object in propObjects by prop id. World position is the prop's offset
 * added to its hex's position, so when hexes change, the props on each non-empty updated hex are
 * moved again. Map and scenario events share the same build and teardown steps. Props whose
 * resourcePath is "Dummy" get no object, and an asset missing from the scene cache is replaced by
 * a text stub that names the path.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EditPropRenderer : MonoBehaviour
{
  //
  // Fields
  public Dictionary<int, GameObject> propObjects = new Dictionary<int, GameObject>();

  // Data objects
  private HexData hexData;
  private PropData propData;

  //
  // Unity methods
  public void OnEnable()
  {
    EventManager em = EventManager.Instance;

    em.AddListener<CreateMapEvent>(OnCreateMap);
    em.AddListener<DestroyMapEvent>(OnDestroyMap);

    em.AddListener<CreateScenarioEvent>(OnCreateScenario);
    em.AddListener<DestroyScenarioEvent>(OnDestroyScenario);

    em.AddListener<UpdateHexesEvent>(OnUpdateHexes);

    em.AddListener<AddPropEvent>(OnAddProp);
    em.AddListener<UpdatePropEvent>(OnUpdateProp);
    em.AddListener<RemovePropEvent>(OnRemoveProp);

    em.AddListener<PreSaveMapEvent>(OnPreSaveMap);
  }

  public void OnDisable()
  {
    EventManager em = EventManager.Instance;

    em.RemoveListener<CreateMapEvent>(OnCreateMap);
    em.RemoveListener<DestroyMapEvent>(OnDestroyMap);

    em.RemoveListener<CreateScenarioEvent>(OnCreateScenario);
    em.RemoveListener<DestroyScenarioEvent>(OnDestroyScenario);

    em.RemoveListener<UpdateHexesEvent>(OnUpdateHexes);

    em.RemoveListener<AddPropEvent>(OnAddProp);
    em.RemoveListener<UpdatePropEvent>(OnUpdateProp);
    em.RemoveListener<RemovePropEvent>(OnRemoveProp);

    em.RemoveListener<PreSaveMapEvent>(OnPreSaveMap);
  }

  //
  //
  private void OnPreSaveMap(PreSaveMapEvent evt)
  {
    // NO OP, not currently needed since we don't store map-specific state at this level of disaggregation.    
  }

  private void OnCreateMap(CreateMapEvent evt)
  {
    hexData = evt.map.hexData;
    propData = evt.map.propData;

    // Draw props in data
    foreach (var prop in propData)
    {
      AddProp(prop);
    }
  }

  private void OnDestroyMap(DestroyMapEvent evt)
  {
    hexData = null;
    propData = null;

    foreach (var obj in propObjects.Values)
    {
      GameObject.DestroyImmediate(obj);
    }
    propObjects.Clear();
  }

  private void OnCreateScenario(CreateScenarioEvent evt)
  {
    hexData = evt.scenario.hexData;
    propData = evt.scenario.propData;

    // Draw props in data
    foreach (var prop in propData)
    {
      AddProp(prop);
    }
  }

  private void OnDestroyScenario(DestroyScenarioEvent evt)
  {
    hexData = null;
    propData = null;

    foreach (var obj in propObjects.Values)
    {
      GameObject.DestroyImmediate(obj);
    }
    propObjects.Clear();
  }

  private void OnUpdateHexes(UpdateHexesEvent evt)
  {
    foreach (var hex in evt.hexes)
    {
      // Skip empty hexes
      if (hex.empty)
      {
        continue;
      }

      // Find and refresh all props in updated hexes
      var props = propData.FindPropsByHexID(hex.id);
      // FindPropsByHexID returns a collection with a Count, and only props with a stored object
      // are actually moved; the rest reach UpdateProp's missing-key branch.
      if (props.Count > 0)
      {
        foreach (var prop in props)
        {
          UpdateProp(prop);
        }
      }
    }
  }

  //
  // About Props
  private void OnAddProp(AddPropEvent evt)
  {
    AddProp(evt.prop);
  }
  private void OnUpdateProp(UpdatePropEvent evt)
  {
    UpdateProp(evt.prop);
  }
  private void OnRemoveProp(RemovePropEvent evt)
  {
    // The indexer requires propID to have an object in propObjects; an absent id throws before
    // Remove runs.
    var id = evt.propID;

    // update dictionary
    GameObject.DestroyImmediate(propObjects[id]);
    propObjects.Remove(id);
  }

  //
  // Private Methods
  private void AddProp(Prop prop)
  {
    // Skip dummy props
    if (prop.resourcePath == "Dummy")
      return;

    // A null result from the cache means the asset was not found there, and that selects the stub
    // branch.
    Object asset = TelneRenSceneCache.Instance.Get(prop.resourcePath);
    GameObject go;
    if (asset == null)
    {
      // Replace missing asset with a text stub.
      asset = Resources.Load("AssetNotFound");
      // The stub prefab must carry a TextMesh, since its text is set straight away without a null
      // check.
      go = (GameObject)Instantiate(asset);
      var textMesh = go.GetComponent<TextMesh>();
      textMesh.text = string.Format("Prop [{0}] Not Found!", prop.resourcePath);
    }
    else
    {
      go = (GameObject)Instantiate(asset);
    }

    // asset.name is taken after any replacement, so a stub object is named after the stub asset.
    go.name = string.Format("Prop_{0}_{1}", prop.id, asset.name);
    go.transform.parent = transform;
    //
    var hex = hexData.GetHex(prop.hexID);
    // The stored position is relative to the hex: an offset (0, 0.5, 0) on a hex placed at (4, 0,
    // 6) gives (4, 0.5, 6).
    go.transform.position = prop.position + hexData.GetHexPosition(hex);
    go.transform.rotation = prop.rotation;
    go.transform.localScale = prop.scale;

    // Attach PropEntity Component
    var propEntity = go.AddComponent<PropEntity>();
    propEntity.Prop = prop;

    // add to dictionary
    propObjects.Add(prop.id, go);
  }

  private void UpdateProp(Prop prop)
  {
    // Ids without a stored object, such as dummy props found through FindPropsByHexID, are logged
    // and left alone.
    if (!propObjects.ContainsKey(prop.id))
    {
      Debug.LogError("Attempted to update a prop that dosn't exist in the dictionary: " + prop);
      return;
    }

    var go = propObjects[prop.id];
    //
    var hex = hexData.GetHex(prop.hexID);
    // Same placement as AddProp, so a prop keeps its offset when its hex moves.
    go.transform.position = prop.position + hexData.GetHexPosition(hex);
    go.transform.rotation = prop.rotation;
    go.transform.localScale = prop.scale;
  }
}
