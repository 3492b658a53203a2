/*
 * Builds the collision mesh for one 10-by-10 block of hex cells and records, for every triangle,
 * which hex and face it belongs to. Build stores the block coordinate and calls Rebuild. Rebuild
 * replaces the collider mesh with one combined from per-hex meshes made by HexCollideMeshBuilder,
 * then refills the face list in the same cell and side order. This lets a raycast's triangle index
 * be looked up with GetHexFaceByTriangleID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshCollider))]
public class HexCollideMesh : MonoBehaviour
{
    private Coord2 coord;
    private List<HexFace> hexFaces = new List<HexFace>();

    public void Build(Coord2 coord, HexData hexData)
    {
        this.coord = coord;

        Rebuild(hexData);
    }

    public void Rebuild(HexData hexData)
    {
        MeshCollider meshCollider = GetComponent<MeshCollider>();
        Mesh existingCollideMesh = meshCollider.sharedMesh;
        if (existingCollideMesh != null)
        {
            // DestroyImmediate is used because the component also runs in edit mode, where
            // deferred destruction is not available.
            DestroyImmediate(existingCollideMesh);
            hexFaces.Clear();
        }

        meshCollider.sharedMesh = CreateCollideMesh(hexData);

        // Block (2, 1) covers x 20 to 29 and y 10 to 19, cut short at the map edge; a width of 25
        // stops x at 24.
        int xMin = coord.x * 10;
        int yMin = coord.y * 10;
        int xMax = System.Math.Min(xMin + 10, hexData.mapWidth);
        int yMax = System.Math.Min(yMin + 10, hexData.mapHeight);

        for (int xIndex = xMin; xIndex < xMax; xIndex++)
        {
            for (int yIndex = yMin; yIndex < yMax; yIndex++)
            {
                Hex hex = hexData.GetHexAt(new Coord2(xIndex, yIndex));
                if (!hex.empty)
                {
                    AddHexFaces(hexData, hex);
                }
            }
        }
    }

    public HexFace GetHexFaceByTriangleID(int id)
    {
        return hexFaces[id];
    }

    private Mesh CreateCollideMesh(HexData hexData)
    {
        Mesh mesh = new Mesh();
        mesh.name = gameObject.name;
        List<CombineInstance> cis = new List<CombineInstance>();
        HexCollideMeshBuilder hexMeshBuilder = new HexCollideMeshBuilder(hexData);
        
        int xMin = coord.x * 10;
        int yMin = coord.y * 10;
        int xMax = System.Math.Min(xMin + 10, hexData.mapWidth);
        int yMax = System.Math.Min(yMin + 10, hexData.mapHeight);
        
        for (int xIndex = xMin; xIndex < xMax; xIndex++)
        {
            for (int yIndex = yMin; yIndex < yMax; yIndex++)
            {
                Hex hex = hexData.GetHexAt(new Coord2(xIndex, yIndex));
                if (!hex.empty)
                {
                    CombineInstance ci = new CombineInstance();
                    ci.mesh = hexMeshBuilder.CreateCollideMesh(hex);
                    Vector3 position = hexData.GetHexPosition(hex);
                    ci.transform = Matrix4x4.TRS(position, Quaternion.identity, new Vector3(1, 1, 1));
                    cis.Add(ci);
                }
            }
        }

        mesh.CombineMeshes(cis.ToArray());

        return mesh;
    }

    private void AddHexFaces(HexData hexData, Hex hex)
    {
        int hexID = hex.id;

        // Four entries for the top, one per top triangle; face number 0 stands for the top.
        hexFaces.Add(new HexFace(hexID, 0));   // face top
        hexFaces.Add(new HexFace(hexID, 0));
        hexFaces.Add(new HexFace(hexID, 0));
        hexFaces.Add(new HexFace(hexID, 0));

        for (int sideIndex = 0; sideIndex < 6; sideIndex++)
        {
            Hex side = hexData.GetNeighbour(hex, sideIndex);
            if (side != null && !side.empty)
            {
                // Each side higher than its neighbour adds two entries, one per side triangle,
                // numbered side index plus one (side 2 becomes face 3). This test must match the
                // builder's, or the indices shift.
                if (hexData.CompareHexHeight(hex, side) > 0)
                {
                    hexFaces.Add(new HexFace(hexID, sideIndex+1));
                    hexFaces.Add(new HexFace(hexID, sideIndex+1));
                }
            }
        }
    }
}
