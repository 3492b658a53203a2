/*
 * Draws an icon in the scene for each generator of the current scenario and keeps one GameObject
 * per generator id in generatorObjects. The create-scenario event stores the hex, unit and
 * generator data, then builds a hex or unit icon for each generator. Generators whose hex or unit
 * is missing, or whose type is unknown, are removed from the data. Later events add or remove
 * icons and move them to sit 1 unit above the generator's hex, or above the hex of the unit it
 * belongs to. The destroy-scenario event drops the data references and destroys every icon.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class EditGeneratorRenderer : MonoBehaviour {
  /* Game Data */
  private HexData hexData;
  private UnitData unitData;
  private GeneratorData generatorData;
  /* Scenario */
  private Dictionary<int, GameObject> generatorObjects = new Dictionary<int, GameObject>();
  /** Misc **/
  private Material hexGeneratorMaterial;
  private Material unitGeneratorMaterial;

  public void Awake() {
    // With the unlit cutout shader, the icon texture's alpha decides which pixels are drawn, and
    // scene lighting does not shade the icon.
    hexGeneratorMaterial = new Material(Shader.Find("Unlit/Transparent Cutout"));
    hexGeneratorMaterial.mainTexture = (Texture2D)Resources.Load("Icons/hex_generator");

    unitGeneratorMaterial = new Material(Shader.Find("Unlit/Transparent Cutout"));
    unitGeneratorMaterial.mainTexture = (Texture2D)Resources.Load("Icons/unit_generator");
  }
  /* Input Commands */
  public void OnEnable() {
    // Each handler registered here is removed in OnDisable with a delegate for the same method, so
    // a handler added here needs a matching line there.
    EventManager.Instance.AddListener<CreateScenarioEvent>(new EventManager.EventListener<CreateScenarioEvent>(OnCreateScenario));
    EventManager.Instance.AddListener<DestroyScenarioEvent>(new EventManager.EventListener<DestroyScenarioEvent>(OnDestroyScenario));

    EventManager.Instance.AddListener<UpdateHexesEvent>(new EventManager.EventListener<UpdateHexesEvent>(OnUpdateHexes));
    EventManager.Instance.AddListener<UpdateUnitEvent>(new EventManager.EventListener<UpdateUnitEvent>(OnUpdateUnit));

    EventManager.Instance.AddListener<AddGeneratorEvent>(new EventManager.EventListener<AddGeneratorEvent>(OnAddGenerator));
    EventManager.Instance.AddListener<RemoveGeneratorEvent>(new EventManager.EventListener<RemoveGeneratorEvent>(OnRemoveGenerator));
    EventManager.Instance.AddListener<MoveGeneratorEvent>(new EventManager.EventListener<MoveGeneratorEvent>(OnMoveGenerator));
  }
  public void OnDisable() {
    EventManager.Instance.RemoveListener<CreateScenarioEvent>(new EventManager.EventListener<CreateScenarioEvent>(OnCreateScenario));
    EventManager.Instance.RemoveListener<DestroyScenarioEvent>(new EventManager.EventListener<DestroyScenarioEvent>(OnDestroyScenario));

    EventManager.Instance.RemoveListener<UpdateHexesEvent>(new EventManager.EventListener<UpdateHexesEvent>(OnUpdateHexes));
    EventManager.Instance.RemoveListener<UpdateUnitEvent>(new EventManager.EventListener<UpdateUnitEvent>(OnUpdateUnit));

    EventManager.Instance.RemoveListener<AddGeneratorEvent>(new EventManager.EventListener<AddGeneratorEvent>(OnAddGenerator));
    EventManager.Instance.RemoveListener<RemoveGeneratorEvent>(new EventManager.EventListener<RemoveGeneratorEvent>(OnRemoveGenerator));
    EventManager.Instance.RemoveListener<MoveGeneratorEvent>(new EventManager.EventListener<MoveGeneratorEvent>(OnMoveGenerator));
  }

  private void OnCreateScenario(CreateScenarioEvent evt) {
    this.hexData = evt.scenario.hexData;
    this.unitData = evt.scenario.unitData;
    this.generatorData = evt.scenario.generatorData;

    // Clear out invalid generators
    foreach (var generator in generatorData.AllGenerators()) {
      if (generator is HexGenerator) {
        // A false return means no icon was made, either because its hex is missing or because its
        // id already has one, and the generator is then dropped from the data.
        if (!AddHexGenerator((HexGenerator)generator)) {
          generatorData.RemoveGenerator(generator, false);
        }
      }
      else if (generator is UnitGenerator) {
        if (!AddUnitGenerator((UnitGenerator)generator)) {
          generatorData.RemoveGenerator(generator, false);
        }
      }
      else {
        Debug.Log("Unknown generator type: " + generator);
        generatorData.RemoveGenerator(generator, false);
      }
    }

    // Data Hooking
    foreach (var generator in generatorData.hexGenerators) {
      AddHexGenerator(generator);
    }
    foreach (var generator in generatorData.unitGenerators) {
      AddUnitGenerator(generator);
    }
  }

  private void OnDestroyScenario(DestroyScenarioEvent evt) {
    hexData = null;
    unitData = null;
    generatorData = null;

    foreach (var go in generatorObjects.Values) {
      // DestroyImmediate is used because the component also runs in edit mode, where the deferred
      // Destroy cannot be called.
      DestroyImmediate(go);
    }
    // Clearing the map lets a later scenario reuse the same generator ids without the ContainsKey
    // guard in the Add methods rejecting them.
    generatorObjects.Clear();
  }

  private void OnUpdateHexes(UpdateHexesEvent evt) {
    if (generatorData != null) {
      foreach (var hex in evt.hexes) {
        // Handle hex generator position
        if (!hex.empty) {
          // Only a generator placed on this hex is found, and its icon is set 1 unit above the hex
          // position: a hex at (3, 0, 5) puts the icon at (3, 1, 5).
          var generator = generatorData.GetGeneratorByHexID(hex.id);
          if (generator != null) {
            // The indexer expects the generator to already have an icon and throws
            // KeyNotFoundException for an id that is not in the map.
            var go = generatorObjects[generator.id];

            var targetHex = hexData.GetHex(generator.hexID);
            var target = hexData.GetHexPosition(targetHex);
            target.y += 1.0f;
            go.transform.position = target;
          }
        }
      }
    }
  }

  private void OnUpdateUnit(UpdateUnitEvent evt) {
    // Move generator if unit has moved
    var generator = generatorData.GetGeneratorByUnitID(evt.unitID);
    if (generator != null) {
      var go = generatorObjects[generator.id];

      // The position is read from the unit's current hex, so the icon follows the unit each time
      // it moves.
      var targetUnit = unitData.GetUnitByID(generator.unitID);
      var targetHex = hexData.GetHex(targetUnit.hexID);
      var target = hexData.GetHexPosition(targetHex);
      target.y += 1.0f;
      go.transform.position = target;
    }
  }

  /// <summary>
  /// Generators of any other type are ignored here, while OnCreateScenario removes them from the
  /// data.
  /// </summary>
  private void OnAddGenerator(AddGeneratorEvent evt) {
    var generator = evt.generator;
    if (generator is HexGenerator) {
      AddHexGenerator((HexGenerator)generator);
    }
    else if (generator is UnitGenerator) {
      AddUnitGenerator((UnitGenerator)generator);
    }
  }

  private void OnRemoveGenerator(RemoveGeneratorEvent evt) {
    var generatorID = evt.generatorID;
    // An id with no icon is ignored, so a remove for such a generator does nothing.
    if (generatorObjects.ContainsKey(generatorID)) {
      DestroyImmediate(generatorObjects[generatorID]);
      generatorObjects.Remove(generatorID);
    }
  }

  private void OnMoveGenerator(MoveGeneratorEvent evt) {
    var generatorID = evt.generatorID;
    if (generatorObjects.ContainsKey(generatorID)) {
      var go = generatorObjects[generatorID];

      var generator = generatorData.GetGeneratorByID(generatorID);
      // The new position comes from the hexID stored on the generator in the data, lifted 1 unit
      // like the other placements.
      var targetHex = hexData.GetHex(((HexGenerator)generator).hexID);
      var target = hexData.GetHexPosition(targetHex);
      target.y += 1.0f;
      go.transform.position = target;
    }
  }

  /// <summary>
  /// Returns false without creating anything when the id already has an icon or the hex is missing,
  /// and OnCreateScenario uses that false to drop the generator.
  /// </summary>
  private bool AddHexGenerator(HexGenerator generator) {
    if (generatorObjects.ContainsKey(generator.id)) {
      return false;
    }

    var hex = hexData.GetHex(generator.hexID);
    if (hex == null) {
      Debug.Log("Could not add hex generator, hex does not exist! " + generator);
      return false;
    }

    var hexGeneratorName = "HexGenerator_" + generator.id;

    var go = new GameObject(hexGeneratorName);
    // Parenting under this renderer groups the icons in the hierarchy, and the world position set
    // next still places each one over its hex.
    go.transform.parent = transform;
    var position = hexData.GetHexPosition(hex);
    position.y += 1.0f;
    go.transform.position = position;
    // The mesh builder lays the quad flat on the XZ plane, and this tilt stands it upright.
    go.transform.Rotate(-90.0f, 0, 0);

    var meshFilter = go.AddComponent<MeshFilter>();
    var builder = new RectangleMeshBuilder();
    // Each icon gets its own double-sided quad with corners at plus and minus 1, so it shows from
    // both sides.
    meshFilter.sharedMesh = builder.CreateDoubleSidedMesh(1.0f, hexGeneratorName);

    var meshRenderer = go.AddComponent<MeshRenderer>();
    meshRenderer.sharedMaterial = hexGeneratorMaterial;

    var generatorEntity = go.AddComponent<GeneratorEntity>();
    generatorEntity.Generator = generator;

    // Move, remove and update events find the object by this generator id.
    generatorObjects.Add(generator.id, go);

    return true;
  }

  /// <summary>
  /// Follows the same steps as AddHexGenerator, but places the icon above the unit's current hex
  /// and logs a missing unit as an error.
  /// </summary>
  private bool AddUnitGenerator(UnitGenerator generator) {
    if (generatorObjects.ContainsKey(generator.id)) {
      return false;
    }

    var unit = unitData.GetUnitByID(generator.unitID);
    if (unit == null) {
      Debug.LogError("Could not add unit generator, unit does not exist! " + generator);
      return false;
    }

    var unitGeneratorName = "UnitGenerator_" + generator.id;

    var go = new GameObject(unitGeneratorName);
    go.transform.parent = transform;
    var hex = hexData.GetHex(unit.hexID);
    var position = hexData.GetHexPosition(hex);
    position.y += 1.0f;
    go.transform.position = position;
    // The extra 90 degrees about Y gives unit generator icons a different facing from hex
    // generator icons.
    go.transform.Rotate(-90.0f, 90.0f, 0);

    var meshFilter = go.AddComponent<MeshFilter>();
    var builder = new RectangleMeshBuilder();
    meshFilter.sharedMesh = builder.CreateDoubleSidedMesh(1.0f, unitGeneratorName);

    var meshRenderer = go.AddComponent<MeshRenderer>();
    meshRenderer.sharedMaterial = unitGeneratorMaterial;

    var generatorEntity = go.AddComponent<GeneratorEntity>();
    generatorEntity.Generator = generator;

    generatorObjects.Add(generator.id, go);

    return true;
  }
}
