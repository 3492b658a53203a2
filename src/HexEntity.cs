using System;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so Awake tags and layers tiles placed in the editor as well as at
/// runtime.
/// </summary>
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))][ExecuteInEditMode]
public sealed class HexEntity : MonoBehaviour{
    public Hex Hex;

    HexIndicator indicator;

    /// <summary>
    /// Reports None whenever no indicator object is attached.
    /// </summary>
    public HexIndicator.IndicatorType IndicatorType
    {
        get{
            if (indicator != null) return indicator.Type;
            return HexIndicator.IndicatorType.None;
        }
    }

    void Awake(){
        gameObject.layer = LayerMask.NameToLayer("Hex");
        gameObject.tag = "Hex";
    }

    /// <summary>
    /// Call once per tile: each call adds three more collider children and builds a new mesh.
    /// </summary>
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
        Transform collider = new GameObject("Collider1").transform;
        collider.gameObject.tag = "Hex";
        collider.gameObject.layer = gameObject.layer;
        collider.parent = transform;
        // Sunk 0.2 below the top face.
        collider.localPosition = new Vector3 (0,-0.2f,0);
        collider.localRotation = Quaternion.Euler (new Vector3(0,30,0));
        collider.localScale = new Vector3 (3.48f,0.5f,2);
        collider.gameObject.AddComponent<BoxCollider>();
        //E-W
        collider = new GameObject("Collider2").transform;
        collider.gameObject.tag = "Hex";
        collider.gameObject.layer = gameObject.layer;
        collider.parent = transform;
        collider.localPosition = new Vector3 (0,-0.2f,0);
        collider.localRotation = Quaternion.Euler (new Vector3(0,90,0));
        collider.localScale = new Vector3 (3.48f,0.5f,2);
        collider.gameObject.AddComponent<BoxCollider>();
        //SE-NW
        collider = new GameObject("Collider3").transform;
        collider.gameObject.tag = "Hex";
        collider.gameObject.layer = gameObject.layer;
        collider.parent = transform;
        collider.localPosition = new Vector3 (0,-0.2f,0);
        collider.localRotation = Quaternion.Euler (new Vector3(0,150,0));
        collider.localScale = new Vector3 (3.48f,0.5f,2);
        collider.gameObject.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// Each type maps to a cursor prefab under GUI/Cursors. None returns before touching the
    /// current indicator, so it stays; ResetIndicator clears it.
    /// </summary>
    public void SetIndicator(HexIndicator.IndicatorType type)
    {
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

        // Any previous indicator found by the child name "Indicator" is removed first, so only one
        // is kept per tile.
        Transform t = transform.FindChild("Indicator");
        if (t != null)
        {
            t.parent = null;
            UnityEngine.Object.Destroy(t.gameObject);
        }

        GameObject iObj = (GameObject)UnityEngine.Object.Instantiate(TelneRenCache.Load<GameObject>(prefabName), Vector3.zero, Quaternion.identity);
        iObj.name = "Indicator";
        iObj.transform.parent = transform;
        // Lifted 0.1 above the top face so the cursor draws over the tile.
        iObj.transform.localPosition = new Vector3(0, 0.1f, 0);
        // Kept so IndicatorType and ResetIndicator can reach it without a lookup.
        indicator = iObj.GetComponent<HexIndicator>();
    }

    public void ResetIndicator()
    {
        if (indicator != null)
        {
            Destroy(indicator.gameObject);
            indicator = null;
        }
    }

    }
