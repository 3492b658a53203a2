/*
 * Turns a Hex into a visible, clickable tile object and manages one swappable highlight child on
 * it. Awake puts the object on the "Hex" layer and tag. Init builds the tile mesh through
 * HexMeshBuilder, assigns the shared material and adds three box colliders, and it reads the
 * public Hex field, which must be assigned first. SetIndicator and ResetIndicator create and
 * remove a child carrying a HexIndicator, whose type IndicatorType reports.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))][ExecuteInEditMode]
public sealed class HexEntity : MonoBehaviour{
    public Hex Hex;

    /// <summary>
    /// Component on the current highlight child; it stays null when the spawned prefab has no
    /// HexIndicator, and IndicatorType then reads None.
    /// </summary>
    HexIndicator indicator;

    public HexIndicator.IndicatorType IndicatorType
    {
        get{
            if (indicator != null) return indicator.Type;
            return HexIndicator.IndicatorType.None;
        }
    }

    /// <summary>
    /// Init copies the layer set here onto its collider children, so this must have run before
    /// Init.
    /// </summary>
    void Awake(){
        gameObject.layer = LayerMask.NameToLayer("Hex");
        gameObject.tag = "Hex";
    }

    public void Init(Material hexMaterial, HexData hexData)
    {
        var hexMeshBuilder = new HexMeshBuilder(hexData);

        var mesh = hexMeshBuilder.CreateMesh(Hex);
        var meshFilter = GetComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;

        var meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = hexMaterial;

        //COLLIDER //BOX COLLIDER
        //NE-SW
        Transform colliderTransform = new GameObject("Collider1").transform;
        // Three identical boxes, 3.48 wide, 0.5 high and 2 deep, centred 0.2 below the top face
        // and turned 30, 90 and 150 degrees about Y, overlap into a rough hexagonal prism. Each
        // child copies the parent's tag and layer, so hits on it read as hits on a hex.
        colliderTransform.gameObject.tag = "Hex";
        colliderTransform.gameObject.layer = gameObject.layer;
        colliderTransform.parent = transform;
        colliderTransform.localPosition = new Vector3 (0,-0.2f,0);
        colliderTransform.localRotation = Quaternion.Euler (new Vector3(0,30,0));
        colliderTransform.localScale = new Vector3 (3.48f,0.5f,2);
        colliderTransform.gameObject.AddComponent<BoxCollider>();
        //E-W
        colliderTransform = new GameObject("Collider2").transform;
        colliderTransform.gameObject.tag = "Hex";
        colliderTransform.gameObject.layer = gameObject.layer;
        colliderTransform.parent = transform;
        colliderTransform.localPosition = new Vector3 (0,-0.2f,0);
        colliderTransform.localRotation = Quaternion.Euler (new Vector3(0,90,0));
        colliderTransform.localScale = new Vector3 (3.48f,0.5f,2);
        colliderTransform.gameObject.AddComponent<BoxCollider>();
        //SE-NW
        colliderTransform = new GameObject("Collider3").transform;
        colliderTransform.gameObject.tag = "Hex";
        colliderTransform.gameObject.layer = gameObject.layer;
        colliderTransform.parent = transform;
        colliderTransform.localPosition = new Vector3 (0,-0.2f,0);
        colliderTransform.localRotation = Quaternion.Euler (new Vector3(0,150,0));
        colliderTransform.localScale = new Vector3 (3.48f,0.5f,2);
        colliderTransform.gameObject.AddComponent<BoxCollider>();
    }

    public void SetIndicator(HexIndicator.IndicatorType type)
    {
         // Each non-None type maps to one prefab under this resource path; None returns early and
         // leaves any existing indicator in place.
         string prefabName = "GUI/Cursors/";
        switch (type) {
            case HexIndicator.IndicatorType.CanAttack:
                prefabName += "hex_attack01";
                break;
            case HexIndicator.IndicatorType.CanTrigger:
                prefabName += "hex_trigger01";
                break;
            case HexIndicator.IndicatorType.Target:
                prefabName += "hex_selection01";
                break;
            case HexIndicator.IndicatorType.CanMove:
                prefabName += "hex_move01";
                break;
            case HexIndicator.IndicatorType.CanExtraMove:
                prefabName += "hex_move02";
                break;
            case HexIndicator.IndicatorType.None:
                return;
        }

        Transform oldIndicator = transform.FindChild("Indicator");
        if (oldIndicator != null)
        {
            // Destroy only takes effect later, so the old child is detached first; otherwise
            // FindChild could still return it instead of the new one within the same frame.
            oldIndicator.parent = null;
            UnityEngine.Object.Destroy(oldIndicator.gameObject);
        }

        GameObject indicatorObj = (GameObject)UnityEngine.Object.Instantiate(TelneRenCache.Load<GameObject>(prefabName), Vector3.zero, Quaternion.identity);
        // The fixed name is how the next SetIndicator call finds and replaces this child.
        indicatorObj.name = "Indicator";
        indicatorObj.transform.parent = transform;
        indicatorObj.transform.localPosition = new Vector3(0, 0.1f, 0);
        indicator = indicatorObj.GetComponent<HexIndicator>();
    }

    public void ResetIndicator()
    {
        if (indicator != null)
        {
            // Clearing the field makes IndicatorType read None at once, before the deferred
            // destroy removes the object.
            Destroy(indicator.gameObject);
            indicator = null;
        }
    }

    }
