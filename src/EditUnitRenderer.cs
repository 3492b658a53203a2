/*
 * Keeps one scene GameObject per scenario unit in step with editor events, and runs in edit mode
 * as well as play mode. Creating a scenario stores its hex and unit data and spawns an object for
 * every unit. Add, update and hex-update events then place or reposition those objects, and unit
 * removal or scenario destruction destroys them. The unitObjects dictionary is the shared state:
 * AddUnit must have run for a unit before UpdateUnit or OnRemoveUnit can find its object, and
 * hexData must be set before anything is positioned.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class EditUnitRenderer : UnityEngine.MonoBehaviour
{
    private HexData hexData;
    private UnitData unitData;

    /// <summary>
    /// Maps each unit id to its spawned object; ids must be unique because Dictionary.Add throws on
    /// a duplicate key.
    /// </summary>
    private Dictionary<int, GameObject> unitObjects = new Dictionary<int, GameObject>();

    public void OnEnable()
    {
        EventManager em = EventManager.Instance;

        // scenario lifecycle events
        em.AddListener<CreateScenarioEvent>(OnCreateScenario);
        em.AddListener<DestroyScenarioEvent>(OnDestroyScenario);
        em.AddListener<UpdateHexesEvent>(OnUpdateHexes);

        // unit lifecycle events
        em.AddListener<AddUnitEvent>(OnAddUnit);
        em.AddListener<UpdateUnitEvent>(OnUpdateUnit);
        em.AddListener<RemoveUnitEvent>(OnRemoveUnit);

        // selection events
        em.AddListener<PickUnitEvent>(OnPickUnit);
    }

    public void OnDisable()
    {
        EventManager em = EventManager.Instance;

        // scenario lifecycle events
        em.RemoveListener<CreateScenarioEvent>(OnCreateScenario);
        em.RemoveListener<DestroyScenarioEvent>(OnDestroyScenario);
        em.RemoveListener<UpdateHexesEvent>(OnUpdateHexes);

        // unit lifecycle events
        em.RemoveListener<AddUnitEvent>(OnAddUnit);
        em.RemoveListener<UpdateUnitEvent>(OnUpdateUnit);
        em.RemoveListener<RemoveUnitEvent>(OnRemoveUnit);

        // selection events
        em.RemoveListener<PickUnitEvent>(OnPickUnit);
    }

    private void OnCreateScenario(CreateScenarioEvent evt)
    {
        this.hexData = evt.scenario.hexData;
        this.unitData = evt.scenario.unitData;

        foreach (Unit unit in this.unitData.units)
        {
            this.AddUnit(unit);
        }
    }
    private void OnDestroyScenario(DestroyScenarioEvent evt)
    {
        this.hexData = null;
        this.unitData = null;

        foreach (GameObject go in this.unitObjects.Values)
        {
            // DestroyImmediate is needed because the component runs in edit mode, where Unity does
            // not allow the deferred Destroy.
            GameObject.DestroyImmediate(go);
        }
        this.unitObjects.Clear();
    }
    private void OnUpdateHexes(UpdateHexesEvent evt)
    {
        // Hex updates can arrive when no scenario exists, and then there are no unit objects to
        // move.
        if (this.unitData == null) return;

        foreach (Hex h in evt.hexes)
        {
            // Hexes flagged empty are skipped, so only hexes that may hold a unit are looked up.
            if (!h.empty)
            {
                Unit unit = this.unitData.FindUnitByHexID(h.id);
                if (unit != null)
                {
                    this.UpdateUnit(unit);
                }
            }
        }
    }
    private void OnAddUnit(AddUnitEvent evt)
    {
        this.AddUnit(evt.unit);
    }
    private void OnUpdateUnit(UpdateUnitEvent evt)
    {
        this.UpdateUnit( this.unitData.GetUnitByID(evt.unitID) );
    }
    private void OnRemoveUnit(RemoveUnitEvent evt)
    {
        int id = evt.unitID;

        // The indexer throws KeyNotFoundException if no object was ever added for this id.
        GameObject.DestroyImmediate(this.unitObjects[id]);
        this.unitObjects.Remove(id);
    }
    private void OnPickUnit(PickUnitEvent evt)
    {
    }

    private void AddUnit(Unit unit)
    {
        string resourcePath = unit.resourcePath;

        // A null result from the cache falls back to the AssetNotFound placeholder, whose TextMesh
        // then reads, for example, "Unit [Tanks/Heavy] Not Found!".
        Object prefab = TelneRenSceneCache.Instance.Get(resourcePath);
        GameObject go;

        if (prefab == null)
        {
            prefab = Resources.Load("AssetNotFound");
            go = UnityEngine.Object.Instantiate(prefab) as GameObject;

            TextMesh text = go.GetComponent<TextMesh>();
            text.text = string.Format("Unit [{0}] Not Found!", resourcePath);
        }
        else
        {
            go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        }

        // get emotion rigs that were encoded in the prefab and copy them
        // to the unit data
        UnitDefault unitDefault = go.GetComponent<UnitDefault>();
        if (unitDefault != null)
        {
            // Emotion rigs stored on the prefab overwrite the unit's own, and the component is
            // hidden from the inspector.
            unit.Emotions = unitDefault.unit.Emotions;
            unitDefault.hideFlags = HideFlags.HideInInspector;
        }
      
        // For unit id 7 and a prefab named Soldier this gives "Unit_7_Soldier"; a placeholder
        // object carries the placeholder prefab's name.
        go.name = string.Format("Unit_{0}_{1}", unit.id, prefab.name);
        go.transform.parent = this.transform;

        UnitEntity entity = go.AddComponent<UnitEntity>();
        entity.Unit = unit;

        // The object must be registered before UpdateUnit runs, because UpdateUnit finds it by
        // unit id.
        this.unitObjects.Add(unit.id, go);

        this.UpdateUnit(unit);
    }
    private void UpdateUnit(Unit unit)
    {
        GameObject go = this.unitObjects[unit.id];

        // The object starts at the centre of the unit's hex, and any stored transform values then
        // override that.
        Hex hex = this.hexData.GetHex(unit.hexID);
        go.transform.position = this.hexData.GetHexPosition(hex);

        // A zero position, a zero scale or an identity rotation counts as unset and leaves the hex
        // position or the prefab value in place.
        if (unit.position != Vector3.zero)
        {
            go.transform.position = unit.position;
        }
        if (unit.scale != Vector3.zero)
        {
            go.transform.localScale = unit.scale;
        }
        if (unit.rotation != Quaternion.identity)
        {
            go.transform.localRotation = unit.rotation;
        }
    }
}
