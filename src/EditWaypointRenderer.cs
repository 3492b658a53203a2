/*
 * Shows waypoint markers for the patrol route of the unit currently being inspected. Inspecting a
 * unit stores its id and puts a flat, textured marker above each hex in its PatrolHexIDs. Add,
 * remove and clear events carrying that id adjust the markers. Uninspecting, removing that unit or
 * destroying the scenario destroys all of them. The waypointObjects dictionary, keyed by hex id,
 * holds one marker per hex even when the route visits a hex several times. OnDrawGizmos walks the
 * route and passes consecutive marker positions to DrawArrow and each hex's visit numbers to
 * DrawHandle.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public sealed class EditWaypointRenderer : UnityEngine.MonoBehaviour
{
    private HexData hexData;
    private UnitData unitData;
    /// <summary>
    /// Holds the id of the unit whose route is shown and starts at -1. Uninspecting does not reset
    /// it, so later events for that id still match.
    /// </summary>
    private int unitID = -1;

    private Material waypointMat;
    private Dictionary<int, GameObject> waypointObjects;

    private void Awake()
    {
        // All markers share this one material through sharedMaterial, so changing it changes every
        // marker.
        this.waypointMat = new Material( Shader.Find("Unlit/Transparent Cutout") );
        
        this.waypointMat.mainTexture = (Texture2D)Resources.Load("Icons/waypoint");

        // The dictionary is created in Awake, which runs before OnEnable registers any listener
        // that uses it.
        this.waypointObjects = new Dictionary<int, GameObject>();
    }
    private void OnEnable()
    {
        EventManager em = EventManager.Instance;

        // scenario lifecycle events
        em.AddListener<CreateScenarioEvent>(OnCreateScenario);
        em.AddListener<DestroyScenarioEvent>(OnDestroyScenario);
        em.AddListener<UpdateHexesEvent>(OnUpdateHexes);

        // unit lifecycle events
        em.AddListener<RemoveUnitEvent>(OnRemoveUnit);

        // unit selection events
        em.AddListener<InspectUnitEvent>(OnInspectUnit);
        em.AddListener<UninspectUnitEvent>(OnUninspectUnit);

        // waypoint lifecycle events
        em.AddListener<AddWaypointEvent>(OnAddWaypoint);
        em.AddListener<RemoveWaypointEvent>(OnRemoveWaypoint);
        em.AddListener<ClearWaypointsEvent>(OnClearWaypoints);
    }
    private void OnDisable()
    {
        EventManager em = EventManager.Instance;

        // scenario lifecycle events
        em.RemoveListener<CreateScenarioEvent>(OnCreateScenario);
        em.RemoveListener<DestroyScenarioEvent>(OnDestroyScenario);
        em.RemoveListener<UpdateHexesEvent>(OnUpdateHexes);

        // unit lifecycle events
        em.RemoveListener<RemoveUnitEvent>(OnRemoveUnit);

        // unit selection events
        em.RemoveListener<InspectUnitEvent>(OnInspectUnit);
        em.RemoveListener<UninspectUnitEvent>(OnUninspectUnit);

        // waypoint lifecycle events
        em.RemoveListener<AddWaypointEvent>(OnAddWaypoint);
        em.RemoveListener<RemoveWaypointEvent>(OnRemoveWaypoint);
        em.RemoveListener<ClearWaypointsEvent>(OnClearWaypoints);
    }

    private void OnCreateScenario(CreateScenarioEvent evt)
    {
        this.hexData = evt.scenario.hexData;
        this.unitData = evt.scenario.unitData;
    }
    private void OnDestroyScenario(DestroyScenarioEvent evt)
    {
        this.hexData = null;
        this.unitData = null;

        this.DestroyWaypoints();
    }
    private void OnRemoveUnit(RemoveUnitEvent evt)
    {
        // Only removal of the inspected unit affects the markers; other units have none.
        if (this.unitID == evt.unitID)
        {
            this.DestroyWaypoints();
        }
    }
    private void OnClearWaypoints(ClearWaypointsEvent evt)
    {
        if (this.unitID == evt.unitID)
        {
            this.DestroyWaypoints();
        }
    }
    private void OnInspectUnit(InspectUnitEvent evt)
    {
        // Existing markers are not destroyed here, and AddWaypoint skips hexes that already have
        // one, so a route that revisits a hex still gets a single marker.
        this.unitID = evt.unitID;

        Unit unit = this.unitData.GetUnitByID(unitID);
        if (unit.PatrolHexIDs != null)
        {
            foreach (int id in unit.PatrolHexIDs)
            {
                this.AddWaypoint(id);
            }
        }
    }
    private void OnUninspectUnit(UninspectUnitEvent evt)
    {
        this.DestroyWaypoints();
    }
    private void OnAddWaypoint(AddWaypointEvent evt)
    {
        if (this.unitID == evt.unitID)
        {
            this.AddWaypoint(evt.hexID);
        }
    }
    private void OnRemoveWaypoint(RemoveWaypointEvent evt)
    {
        if (this.unitID == evt.unitID)
        {
            this.RemoveWaypoint(evt.hexID);
        }
    }
    
    private void OnUpdateHexes(UpdateHexesEvent evt)
    {
        // Without a scenario, hexData is null and there is nothing to reposition.
        if (this.unitData == null) return;

        foreach (Hex h in evt.hexes)
        {
            GameObject waypoint;
            if (this.waypointObjects.TryGetValue(h.id, out waypoint))
            {
                Vector3 hexPosition = this.hexData.GetHexPosition(h);
                // Markers sit one unit above the hex position, the same offset that AddWaypoint
                // uses.
                hexPosition.y = hexPosition.y + 1;
                waypoint.transform.position = hexPosition;
            }
        }
    }
   
    private void OnDrawGizmos()
    {
        if (this.unitData != null)
        {
            Unit unit = this.unitData.GetUnitByID(this.unitID);
            if (unit != null && unit.PatrolHexIDs != null)
            {
                // arrows
                GameObject start = null;
                GameObject end = null;
                // Starting at index 1 pairs each entry with the one before it. The route [4, 9, 2]
                // gives arrows 4→9 and 9→2, and the last pass adds 2→4 to close the loop. A route
                // with one entry draws no arrows.
                for (int i = 1; i < unit.PatrolHexIDs.Count; i++)
                {
                    int prevHexID = unit.PatrolHexIDs[ i - 1 ];
                    int nextHexID = unit.PatrolHexIDs[ i ];
                
                    if (waypointObjects.TryGetValue(prevHexID, out start) &&
                        waypointObjects.TryGetValue(nextHexID, out end))
                    {
                        this.DrawArrow (start.transform.position, end.transform.position);
                    }

                    // close loop
                    if (end != null && i == unit.PatrolHexIDs.Count - 1)
                    {
                        this.DrawArrow(end.transform.position, this.waypointObjects[unit.PatrolHexIDs[0]].transform.position);
                    }
                }

                // unique waypoint indicators
                Dictionary<int, List<string>> uniqueWaypoints = new Dictionary<int, List<string>>();
                for (int i = 0; i < unit.PatrolHexIDs.Count; i++)
                {
                    int hexID = unit.PatrolHexIDs[i];
                    
                    List<string> indices;
                    if (!uniqueWaypoints.TryGetValue(hexID, out indices))
                    {
                        indices = new List<string>();
                        uniqueWaypoints.Add(hexID, indices);
                    }
                    indices.Add( (i+1).ToString() );
                }

                foreach (int hexID in uniqueWaypoints.Keys)
                {
                    if (this.waypointObjects.TryGetValue(hexID, out start))
                    {
                        this.DrawHandle(start, uniqueWaypoints[hexID].ToArray());
                    }
                }

            }
        }
    }
    private void DrawHandle(GameObject waypoint, string[] indices)
    {
    }
    private void DrawArrow(Vector3 start, Vector3 end)
    {
    }

    private void AddWaypoint(int hexID)
    {
        // This guard keeps one marker per hex, whether a hex is added twice by the route or by a
        // later AddWaypointEvent.
        if (!this.waypointObjects.ContainsKey(hexID))
        {
            string name = "Waypoint_" + hexID;
            GameObject waypoint = new GameObject(name);
            waypoint.transform.parent = this.transform;

            Hex hex = this.hexData.GetHex(hexID);
            Vector3 hexPosition = this.hexData.GetHexPosition(hex);
            hexPosition.y = hexPosition.y + 1;
            waypoint.transform.position = hexPosition;

            // waypoints are draw on the x-z plane, looking down
            // from the positive Y axis.  This allows them to be
            // visible from orthographic and perspective views
            waypoint.transform.Rotate(-90, 0, 0);
            
            MeshFilter mesh = waypoint.AddComponent<MeshFilter>();
            RectangleMeshBuilder builder = new RectangleMeshBuilder();
            mesh.sharedMesh = builder.CreateDoubleSidedMesh(1, name);
            
            MeshRenderer meshRenderer = waypoint.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = this.waypointMat;

            this.waypointObjects.Add(hexID, waypoint);
        }
    }
    private void RemoveWaypoint(int hexID)
    {
        if (this.waypointObjects.ContainsKey(hexID))
        {
            Unit unit = this.unitData.GetUnitByID(this.unitID);
            // The marker stays while the unit's PatrolHexIDs still contains the hex. For the route
            // [3, 5, 3], the marker on hex 3 survives until no entry refers to that hex.
            if (!unit.PatrolHexIDs.Contains(hexID))
            {
                Object.DestroyImmediate(this.waypointObjects[ hexID ]);
                this.waypointObjects.Remove(hexID);
            }
        }
    }
    private void DestroyWaypoints()
    {
        // Clears markers only; unitID is kept, so a later AddWaypointEvent for the same unit
        // recreates markers.
        foreach (GameObject go in this.waypointObjects.Values)
        {
            Object.DestroyImmediate(go);
        }
        this.waypointObjects.Clear();
    }
}
