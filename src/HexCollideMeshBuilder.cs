using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds one hex's collision mesh: a flat top at y 0, plus a wall down to each lower, non-empty
/// neighbour.
/// </summary>
public class HexCollideMeshBuilder
{
    private HexData hexData;

    public HexCollideMeshBuilder(HexData data)
    {
        hexData = data;
    }

    // The sine and cosine of 30 degrees.
    // Every hexagon can be split into 6 triangles with interior angles of 60 degrees. 
    // Two vertices of every triangle are two vertices from the outside of the hexagon
    // such that only one side of the hexagon crosses the triangle. A line that bisects
    // the angle of the triangle at the center of the hexagon will pass through the middle
    // of the hexagon side and 90 degrees perpendicular to the side. It creates a right
    // triangle with the two vertices on the outside of the hexagon. We know that the angles
    // sum to 180, so we know that each angle is 30 degrees, thus the cosine() or sine() of
    // the angle gives the length of a segment adjacent to the angle with respect to the length 
    // of the hypotenuse of the right triangle.
    private static readonly float SIN_30 = Mathf.Sin(30 * Mathf.Deg2Rad);
    private static readonly float COS_30 = Mathf.Cos(30 * Mathf.Deg2Rad);

    /// <summary>
    /// The empty default name gives mesh names like "_4_7".
    /// </summary>
    public Mesh CreateCollideMesh(Hex hex, string name = "")
    {
        Hex[] neighbours = new Hex[6];
        for (int i = 0; i < 6; i++)
        {
            neighbours[i] = hexData.GetNeighbour(hex, i);
        }

        int[] triangles = CreateTriangles(hex, neighbours);

        Mesh mesh = new Mesh();
        Coord2 coord = hexData.GetCoord(hex.id);
        mesh.name = string.Format("{0}_{1}_{2}", name, coord.x, coord.y);
        mesh.vertices = CreateVertices(hex, neighbours);
        mesh.uv = CreateUV(hex, neighbours);
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        // Not optimized: Optimize may reorder the triangles, and HexCollideMesh maps a hit to its
        // face by triangle index.

        return mesh;
    }

    private Vector3[] CreateVertices(Hex hex, Hex[] hexes)
    {
        // With hexScale 1, sine is 0.5 and cosine about 0.866, so p1 is (-0.5, 0, 0.866). Every
        // corner lies hexScale from the centre, with p0 and p3 on the x axis.
        float cosine = COS_30 * hexData.hexScale;
        float sine = SIN_30 * hexData.hexScale;
        
        Vector3 p0 = new Vector3(-hexData.hexScale, 0.0f, 0.0f);
        Vector3 p1 = new Vector3(-sine, 0.0f, cosine);
        Vector3 p2 = new Vector3(sine, 0.0f, cosine);
        Vector3 p3 = new Vector3(hexData.hexScale, 0.0f, 0.0f);
        Vector3 p4 = new Vector3(sine, 0.0f, -cosine);
        Vector3 p5 = new Vector3(-sine, 0.0f, -cosine);

        List<Vector3> vertices = new List<Vector3>()
        {
            p0, p1, p2, p3, p4, p5
        };

        // Neighbour i lies across the edge from p_i to p_(i+1). This order fixes which wall faces
        // which neighbour.
        CreateSideFaceVertices(ref vertices, hex, hexes[0], p0, p1);
        CreateSideFaceVertices(ref vertices, hex, hexes[1], p1, p2);
        CreateSideFaceVertices(ref vertices, hex, hexes[2], p2, p3);
        CreateSideFaceVertices(ref vertices, hex, hexes[3], p3, p4);
        CreateSideFaceVertices(ref vertices, hex, hexes[4], p4, p5);
        CreateSideFaceVertices(ref vertices, hex, hexes[5], p5, p0);

        return vertices.ToArray();
    }

    private Vector2[] CreateUV(Hex hex, Hex[] hexes)
    {
        List<Vector2> uv = new List<Vector2>();

        // UVs are filler: one zero per vertex, because the UV count must match the vertex count.
        uv.Add(Vector2.zero);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.zero);
        uv.Add(Vector2.zero);

        CreateSideFaceUV(ref uv, hex, hexes[0]);
        CreateSideFaceUV(ref uv, hex, hexes[1]);
        CreateSideFaceUV(ref uv, hex, hexes[2]);
        CreateSideFaceUV(ref uv, hex, hexes[3]);
        CreateSideFaceUV(ref uv, hex, hexes[4]);
        CreateSideFaceUV(ref uv, hex, hexes[5]);

        return uv.ToArray();
    }

    private int[] CreateTriangles(Hex hex, Hex[] hexes)
    {
        // Four triangles cover the top: three fan out from corner 0 and the last is built from
        // corner 3.
        List<int> triangles = new List<int>()
        {
            0, 1, 2,
            0, 2, 3,
            0, 3, 5,
            3, 4, 5
        };
        // Side vertices begin after the six top corners. Each exposed side adds 4.
        int start = 6;
        start = CreateSideFaceTriangles(ref triangles, hex, hexes[0], start);
        start = CreateSideFaceTriangles(ref triangles, hex, hexes[1], start);
        start = CreateSideFaceTriangles(ref triangles, hex, hexes[2], start);
        start = CreateSideFaceTriangles(ref triangles, hex, hexes[3], start);
        start = CreateSideFaceTriangles(ref triangles, hex, hexes[4], start);
        CreateSideFaceTriangles(ref triangles, hex, hexes[5], start);

        return triangles.ToArray();
    }

    private void CreateSideFaceVertices(ref List<Vector3> vertices, Hex top, Hex side, Vector3 p0, Vector3 p1)
    {
        if (side != null && !side.empty)
        {
            float topHeight = hexData.GetHexHeight(top);
            float sideHeight = hexData.GetHexHeight(side);
            // Must decide the same as CompareHexHeight(top, side) > 0 in the UV and triangle
            // steps, or the vertex, UV and index layouts go out of step.
            if (topHeight > sideHeight)
            {
                vertices.Add(p0);
                vertices.Add(p1);
                // Walls drop from the top face at 0 to the neighbour's height: top 2 and side 0.5
                // give -1.5.
                vertices.Add(new Vector3(p0.x, sideHeight-topHeight, p0.z));
                vertices.Add(new Vector3(p1.x, sideHeight-topHeight, p1.z));
            }
        }
    }

    private void CreateSideFaceUV(ref List<Vector2> uv, Hex top, Hex side)
    {
        if (side != null && !side.empty)
        {
            if (hexData.CompareHexHeight(top, side) > 0)
            {
                uv.Add(Vector2.zero);
                uv.Add(Vector2.zero);
                uv.Add(Vector2.zero);
                uv.Add(Vector2.zero);
            }
        }
    }

    private int CreateSideFaceTriangles(ref List<int> triangles, Hex top, Hex side, int nextVertex)
    {
        if (side != null && !side.empty)
        {
            if (hexData.CompareHexHeight(top, side) > 0)
            {
                // Two triangles over the four wall vertices. The index order sets which way the
                // wall faces.
                triangles.Add(nextVertex);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 3);
                // Returns the next free vertex index, unchanged when no wall is added.
                nextVertex += 4;
            }
        }

        return nextVertex;
    }
}
