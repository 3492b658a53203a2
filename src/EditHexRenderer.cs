/*
 * Keeps one child GameObject with a HexMesh for each non-empty hex, keyed by hex id, and one
 * HexCollideMesh for each 10x10 block of hex coordinates that holds at least one non-empty hex,
 * keyed by block coordinate. Create events for maps and scenarios store the data references and
 * build everything through CreateHexes. Destroy events clear those references and destroy every
 * child. UpdateHexesEvent creates, rebuilds or removes single hex meshes, then revisits each
 * touched block to create, rebuild or drop its collider. Layer and indicator events only switch
 * existing objects on or off.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EditHexRenderer : MonoBehaviour
{
  //
  // Fields
  private Dictionary<int, GameObject> meshObjects = new Dictionary<int, GameObject>();
  /// <summary>
  /// Keyed by block coordinate, which is the hex coordinate integer-divided by 10 on each axis, so
  /// one collider stands for up to 100 hexes.
  /// </summary>
  private Dictionary<Coord2, GameObject> collideMeshObjects = new Dictionary<Coord2, GameObject>();

  //
  // Data objects
  private HexData hexData;
  private LayerData layerData;
  //
  // Materials
  private Material hexMat;
  /// <summary>
  /// These two cutout materials and hexMat are handed to every HexMesh.Build call, so they must
  /// exist before any mesh is built; Awake runs before OnEnable registers the listeners, which
  /// ensures that.
  /// </summary>
  private Material travMat;
  private Material losMat;

  //
  //
  public void Awake()
  {
    // The cutout materials below take their textures from TelneRenMain, so its Instance must exist
    // before this component wakes.
    hexMat = Resources.Load("Set Elements/Materials/gen_hexmap01") as Material;
    travMat = new Material(Shader.Find("Unlit/Transparent Cutout"));
    travMat.mainTexture = TelneRenMain.Instance.notTraversableIndicatorTexture;
    losMat = new Material(Shader.Find("Unlit/Transparent Cutout"));
    losMat.mainTexture = TelneRenMain.Instance.notLOSIndicatorTexture;
  }

  //
  //
  public void OnEnable()
  {
    EventManager em = EventManager.Instance;

    em.AddListener<CreateMapEvent>(OnCreateMap);
    em.AddListener<DestroyMapEvent>(OnDestroyMap);

    em.AddListener<CreateScenarioEvent>(OnCreateScenario);
    em.AddListener<DestroyScenarioEvent>(OnDestroyScenario);

    em.AddListener<UpdateHexesEvent>(OnUpdateHexes);
    em.AddListener<UpdateLayersEvent>(OnUpdateLayers);

    em.AddListener<ShowTraversableEvent>(OnShowTraversable);
    em.AddListener<ShowLOSEvent>(OnShowLOS);

    em.AddListener<PickHexEvent>(OnPickHex);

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
    em.RemoveListener<UpdateLayersEvent>(OnUpdateLayers);

    em.RemoveListener<ShowTraversableEvent>(OnShowTraversable);
    em.RemoveListener<ShowLOSEvent>(OnShowLOS);

    em.RemoveListener<PickHexEvent>(OnPickHex);

    em.RemoveListener<PreSaveMapEvent>(OnPreSaveMap);
  }

  //
  //
  private void OnPreSaveMap(PreSaveMapEvent evt)
  {
    // NO OP, not currently needed since we don't store map-specific state at this level of disaggregation.    
  }

  /// <summary>
  /// The indicator children are switched after CreateHexes, because SetChildrenActive only reaches
  /// meshes already stored in meshObjects.
  /// </summary>
  private void OnCreateMap(CreateMapEvent evt)
  {
    // Hold onto references to data
    hexData = evt.map.hexData;
    layerData = evt.map.layerData;
    //
    CreateHexes();
    SetChildrenActive("Traversable", layerData.showTraversable);
    SetChildrenActive("LOS", layerData.showLOS);
  }

  private void OnDestroyMap(DestroyMapEvent evt)
  {
    hexData = null;
    layerData = null;
    //
    DestroyHexes();
  }

  /// <summary>
  /// layerData is not assigned here, so it keeps whatever it last held, null after a map destroy,
  /// and CreateHexes passes that value on to HexMesh.Build.
  /// </summary>
  private void OnCreateScenario(CreateScenarioEvent evt)
  {
    // Only hexes are created
    hexData = evt.scenario.hexData;
    //
    CreateHexes();
  }

  /// <summary>
  /// layerData is left as it was; only the hex reference and the meshes are cleared.
  /// </summary>
  private void OnDestroyScenario(DestroyScenarioEvent evt)
  {
    hexData = null;
    //
    DestroyHexes();
  }

  /// <summary>
  /// Two passes: the first fixes each hex mesh and collects the blocks it touched, and the second
  /// settles each block's collider once, after all meshes are current.
  /// </summary>
  private void OnUpdateHexes(UpdateHexesEvent evt)
  {
    var updatedCoords = new HashSet<Coord2>();

    foreach (var hex in evt.hexes)
    {
      var id = hex.id;
      // If hex does not exist, remove it
      if (hex.empty)
      {
        // An empty hex that never had a mesh needs no work.
        if (meshObjects.ContainsKey(id))
        {
          DestroyImmediate(meshObjects[id]);
          meshObjects.Remove(id);
        }
      }
      else if (meshObjects.ContainsKey(id))
      {
        GameObject mesh = meshObjects[id];
        //
        mesh.transform.position = hexData.GetHexPosition(hex);
        var hexMesh = mesh.GetComponent<HexMesh>();
        hexMesh.Build(hex, hexData, layerData, hexMat, travMat, losMat);
      }
      else
      {
        CreateMesh(hex);
      }

      // NOTE: This assumes the HexCollideMeshes map closely to HexMesh coords on a 1:10 basis. It determines the coords for the updated Hexes as if the increments of 10 also applied to each hex id.
      var coord = hexData.GetCoord(id);
      // Integer division picks the block: a hex at (23, 7) lands in block (2, 0). The HashSet
      // makes sure a block touched by many hexes is processed once.
      updatedCoords.Add(new Coord2(coord.x / 10, coord.y / 10));
    }

    // Create or Remove HexCollideMeshes when Hexes change
    foreach (var coord in updatedCoords)
    {
      // The block no longer holds any non-empty hex, so its collider, if any, is removed.
      if (!HasMeshIn(coord))
      {
        if (collideMeshObjects.ContainsKey(coord))
        {
          var go = collideMeshObjects[coord];
          DestroyImmediate(go);
          collideMeshObjects.Remove(coord);
        }
      }
      else if (collideMeshObjects.ContainsKey(coord)) // rebuild
      {
        var go = collideMeshObjects[coord];
        var collideMesh = go.GetComponent<HexCollideMesh>();
        collideMesh.Rebuild(hexData);
      }
      else // create
      {
        CreateCollideMesh(coord);
      }
    }
  }

  private void OnUpdateLayers(UpdateLayersEvent evt)
  {
    foreach (var hexLayer in evt.hexLayers)
    {
      var hexID = hexLayer.hexID;
      // Visibility comes from layerData, not from the event, so the current hidden state always
      // wins.
      var show = !layerData.IsHiddenHex(hexID);

      // A hex that has no mesh, such as an empty one, is skipped.
      GameObject meshObj;
      if (meshObjects.TryGetValue(hexID, out meshObj))
      {
        meshObj.SetActive(show);
      }
    }
  }

  private void OnShowTraversable(ShowTraversableEvent evt)
  {
    SetChildrenActive("Traversable", evt.show);
  }
  private void OnShowLOS(ShowLOSEvent evt)
  {
    SetChildrenActive("LOS", evt.show);
  }
  /// <summary>
  /// Transform.Find with a plain name looks among the direct children of each hex mesh object; a
  /// mesh without that child is skipped.
  /// </summary>
  private void SetChildrenActive(string name, bool active)
  {
    foreach (var go in meshObjects.Values)
    {
      var childGO = go.transform.Find(name);
      if (childGO != null)
      {
        childGO.gameObject.SetActive(active);
      }
    }
  }

  private void OnPickHex(PickHexEvent evt)
  {
  }

  /// <summary>
  /// Meshes are created first, so every non-empty hex has an entry before the block colliders are
  /// built.
  /// </summary>
  private void CreateHexes()
  {
    foreach (var hex in hexData)
    {
      if (!hex.empty)
      {
        CreateMesh(hex);
      }
    }

    var mapWidth = hexData.mapWidth;
    var mapHeight = hexData.mapHeight;
    // Ceiling division by 10: with mapWidth 25 this gives 2 + 1 = 3 block columns, covering x 0–9,
    // 10–19 and 20–24.
    var hexCols = mapWidth / 10 + (mapWidth % 10 > 0 ? 1 : 0);
    var hexRows = mapHeight / 10 + (mapHeight % 10 > 0 ? 1 : 0);

    for (var x = 0; x < hexCols; ++x)
    {
      for (var y = 0; y < hexRows; ++y)
      {
        var coord = new Coord2(x, y);
        if (HasMeshIn(coord))
        {
          CreateCollideMesh(coord);
        }
      }
    }
  }

  /// <summary>
  /// DestroyImmediate removes the objects at once, which also works in edit mode, and the
  /// dictionaries are cleared only after both loops have finished iterating them.
  /// </summary>
  private void DestroyHexes()
  {
    foreach (var meshObj in meshObjects.Values)
    {
      GameObject.DestroyImmediate(meshObj);
    }
    foreach (var meshObj in collideMeshObjects.Values)
    {
      GameObject.DestroyImmediate(meshObj);
    }
    meshObjects.Clear();
    collideMeshObjects.Clear();
  }

  /// <summary>
  /// Dictionary.Add throws if the id already has a mesh, so callers must make sure it has none, as
  /// OnUpdateHexes does by checking first.
  /// </summary>
  private void CreateMesh(Hex hex)
  {
    var id = hex.id;

    var coord = hexData.GetCoord(id);
    var go = new GameObject(string.Format("Mesh_{0}_{1}", coord.x, coord.y));
    go.transform.parent = transform;
    // Possibly required for object data and proper mouse picking
    go.transform.position = hexData.GetHexPosition(hex);
    //
    var hexMesh = go.AddComponent<HexMesh>();
    hexMesh.Build(hex, hexData, layerData, hexMat, travMat, losMat);

    // Add to dictionary
    meshObjects.Add(id, go);
  }

  private void CreateCollideMesh(Coord2 coord)
  {
    var go = new GameObject(string.Format("CollideMesh_{0}_{1}", coord.x, coord.y));
    go.transform.parent = transform;
    //
    var collideMesh = go.AddComponent<HexCollideMesh>();
    collideMesh.Build(coord, hexData);

    // Add to dictionary
    collideMeshObjects.Add(coord, go);
  }

  // Only create collider when a contiguous 10x10 region contains some amount of non-empty hexes
  private bool HasMeshIn(Coord2 coord)
  {
    // The scan is clipped at the map edge: block x 2 on a map 25 wide covers x 20–24. It returns
    // as soon as one non-empty hex is found.
    int startX = coord.x * 10;
    int startY = coord.y * 10;
    int endX = System.Math.Min(startX + 10, hexData.mapWidth);
    int endY = System.Math.Min(startY + 10, hexData.mapHeight);

    for (int x = startX; x < endX; ++x)
    {
      for (int y = startY; y < endY; ++y)
      {
        var hex = hexData.GetHexAt(new Coord2(x, y));
        if (!hex.empty)
        {
          return true;
        }
      }
    }
    return false;
  }

  // Accessors
  public HexMesh this[int hexID]
  {
    // Returns null for a hex with no mesh, for example an empty hex.
    get
    {
      if (meshObjects.ContainsKey(hexID))
      {
        return meshObjects[hexID].GetComponent<HexMesh>();
      }
      return null;
    }
  }
}
