/*
 * Draws a small textured quad over each hex that has a layer, choosing one of ten prebuilt meshes
 * by layer ID. Awake builds those meshes with UV rects from LayerUVLayout, and all of them share
 * one cutout material. Map creation places an indicator for each hex whose hexLayerIDs entry is
 * not -1. UpdateLayersEvent adds, re-meshes or removes indicators, UpdateHexesEvent moves existing
 * ones, and ActiveLayerEvent shows or hides them all. Only map events are handled, not scenario
 * events.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EditLayerRenderer : MonoBehaviour
{
  //
  // Fields
  private Dictionary<int, GameObject> layerObjects = new Dictionary<int, GameObject>();

  // References to immediate data sources
  private HexData hexData;
  private LayerData layerData;

  //
  // Materials
  private Material material;

  //
  // Layer meshes
  private Mesh[] layerMesh = new Mesh[10];

  //
  // Unity methods
  public void Awake()
  {
    material = new Material(Shader.Find("Unlit/Transparent Cutout"));
    material.mainTexture = Resources.Load("Textures/hex_layer") as Texture;
    //
    var builder = new RectangleMeshBuilder();
    for (int id = 0; id < 10; ++id)
    {
      var pos = LayerUVLayout.GetTexturePosition(id);
      var uv = new Rect(pos.x, pos.y, LayerUVLayout.BlockSize, LayerUVLayout.BlockSize);
      // Each mesh maps a square block of BlockSize texture units, starting at that layer's texture
      // position, onto the quad.
      layerMesh[id] = builder.CreateMesh(2.0f, uv, "LayerIndicator");
    }
  }

  public void OnEnable()
  {
    EventManager em = EventManager.Instance;

    em.AddListener<CreateMapEvent>(OnCreateMap);
    em.AddListener<DestroyMapEvent>(OnDestroyMap);

    em.AddListener<UpdateHexesEvent>(OnUpdateHexes);
    em.AddListener<UpdateLayersEvent>(OnUpdateLayers);

    em.AddListener<ActiveLayerEvent>(OnActiveLayer);
  }

  public void OnDisable()
  {
    EventManager em = EventManager.Instance;

    em.RemoveListener<CreateMapEvent>(OnCreateMap);
    em.RemoveListener<DestroyMapEvent>(OnDestroyMap);

    em.RemoveListener<UpdateHexesEvent>(OnUpdateHexes);
    em.RemoveListener<UpdateLayersEvent>(OnUpdateLayers);

    em.RemoveListener<ActiveLayerEvent>(OnActiveLayer);
  }

  //
  //
  private void OnCreateMap(CreateMapEvent evt)
  {
    // Hold onto references to data
    hexData = evt.map.hexData;
    layerData = evt.map.layerData;

    var hexLayerIDs = layerData.hexLayerIDs;
    // The array index serves as the hex ID, and -1 marks a hex without a layer.
    for (int i = 0; i < hexLayerIDs.Length; ++i)
    {
      var layerID = hexLayerIDs[i];
      if (layerID == -1)
        continue;
      //
      CreateLayerObject(i, layerID);
    }
  }

  private void OnDestroyMap(DestroyMapEvent evt)
  {
    hexData = null;
    layerData = null;

    foreach (var go in layerObjects.Values)
    {
      GameObject.DestroyImmediate(go);
    }
    layerObjects.Clear();
  }

  private void OnUpdateHexes(UpdateHexesEvent evt)
  {
    foreach (var hex in evt.hexes)
    {
      var id = hex.id;
      if (layerObjects.ContainsKey(id))
      {
        // UpdateHexesEvent carries hexes, not layers, so the layer ID is read back from layerData;
        // hexes without an indicator are ignored.
        var layerID = layerData.GetHexLayerID(id);

        // Actually update layer entity
        UpdateLayerObject(id, layerID);
      }
    }
  }

  private void OnUpdateLayers(UpdateLayersEvent evt)
  {
    foreach (var hexLayer in evt.hexLayers)
    {
      var hexID = hexLayer.hexID;
      var layerID = hexLayer.layerID;

      // -1 means the hex lost its layer, so its indicator is destroyed if present.
      if (layerID == -1)
      {
        if (layerObjects.ContainsKey(hexID))
        {
          DestroyImmediate(layerObjects[hexID]);
          layerObjects.Remove(hexID);
        }
      }
      else
      {
        if (layerObjects.ContainsKey(hexID))
        {
          UpdateLayerObject(hexID, layerID);
        }
        else
        {
          CreateLayerObject(hexID, layerID);
        }
      }
    }
  }

  private void OnActiveLayer(ActiveLayerEvent evt)
  {
    foreach (var go in layerObjects.Values)
    {
      go.SetActive(evt.active);
    }
  }


  //
  // Helpers
  private void CreateLayerObject(int hexID, int layerID)
  {
    var coord = hexData.GetCoord(hexID);

    var layerObj = new GameObject(string.Format("LayerIndicator_{0}_{1}", coord.x, coord.y));
    layerObj.transform.parent = transform;
    // Position
    var hex = hexData.GetHex(hexID);
    layerObj.transform.position = hexData.GetHexPosition(hex);

    // MeshData
    var filter = layerObj.AddComponent<MeshFilter>();
    // sharedMesh points every indicator of a layer at the same mesh instance instead of a copy.
    filter.sharedMesh = layerMesh[layerID];

    // Renderer
    var meshRenderer = layerObj.AddComponent<MeshRenderer>();
    meshRenderer.sharedMaterial = material;

    // Respects showLayer at creation time, so indicators added while layers are hidden start
    // hidden.
    if (!layerData.showLayer)
    {
      layerObj.SetActive(false);
    }

    layerObjects.Add(hexID, layerObj);
  }

  private void UpdateLayerObject(int hexID, int layerID)
  {
    var go = layerObjects[hexID];

    // Position
    var hex = hexData.GetHex(hexID);
    go.transform.position = hexData.GetHexPosition(hex);

    // Mesh
    var meshFilter = go.GetComponent<MeshFilter>();
    // Position is refreshed as well as the mesh, so this also serves hex moves.
    meshFilter.sharedMesh = layerMesh[layerID];
  }
}
