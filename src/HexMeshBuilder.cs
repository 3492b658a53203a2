/*
 * Builds the render mesh for one hex tile: a flat hexagonal top at height 0, plus a wall on each
 * side where the tile stands higher than a present, non-empty neighbour, dropping to that
 * neighbour's height. CreateMesh fetches the six neighbours once and hands them to three separate
 * passes for vertices, UVs and triangles. The passes must visit the sides in the same order and
 * apply the same height tests and segment loop. The UV list pairs with the vertex list by
 * position, and the triangle indices assume each wall's exact vertex count.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexMeshBuilder {
	
	#region static
	static readonly float SIN_30 = Mathf.Sin(30 * Mathf.Deg2Rad); // we know the value as a const, we should cache it to avoid recalculations
	static readonly  float COS_30 = Mathf.Cos(30 * Mathf.Deg2Rad); // we know the value as a const, we should cache it to avoid recalculations
	#endregion

	HexData hexData;
	
	#region public
	public HexMeshBuilder (HexData data) {
		hexData = data;
	}

	public Mesh CreateMesh(Hex hex, string name = "Mesh")
	{
		Mesh mesh = new Mesh();

        // The coordinate only names the mesh; for example, the default name with coordinate (3, 4)
        // gives "Mesh_3_4".
        Coord2 coord = hexData.GetCoord(hex.id);

        mesh.name = string.Format("{0}_{1}_{2}", name, coord.x, coord.y);

        // neighbours
        Hex[] neighbours = new Hex[6];

        // Neighbour i is paired with the top-face edge from corner i to corner i+1, wrapping from
        // 5 to 0, in every pass below.
        for (int i = 0; i < 6; ++i)
            neighbours[i] = hexData.GetNeighbour(hex, i);

        // vertices

        mesh.vertices = CreateVertices(hex, neighbours);
        mesh.uv = CreateUV(hex, neighbours);
        mesh.triangles = CreateTriangles(hex, neighbours);

        // calculate misc data
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();

        return mesh;
	}
    #endregion

    #region vertices

    private Vector3[] CreateVertices(Hex hex, Hex[] hexes)
    {
        // top face
        float h = SIN_30 * hexData.hexScale;
        float h2 = COS_30 * hexData.hexScale;

        Vector3 p0 = new Vector3(-hexData.hexScale, 0, 0);
        Vector3 p1 = new Vector3(-h, 0, h2);
        Vector3 p2 = new Vector3(h, 0, h2);
        Vector3 p3 = new Vector3(hexData.hexScale, 0, 0);
        Vector3 p4 = new Vector3(h, 0, -h2);
        Vector3 p5 = new Vector3(-h, 0, -h2);

        // create vertices
        List<Vector3> vertices = new List<Vector3>
            {
                p0, p1, p2, p3, p4, p5
            };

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
        List<Vector2> uv = new List<Vector2>
            {
            };

        //uv
        var p = hex.faces[0];
        // The top UVs repeat the corner layout around the pattern's texture centre, with V offsets
        // of opposite sign to the matching Z offsets.
        float h = SIN_30 * HexUVLayout.HexTopTextureScale;
        float h2 = COS_30 * HexUVLayout.HexTopTextureScale;

        var tuv = HexUVLayout.GetTopTexturePosition(p);
        uv.Add(new Vector2(tuv.x - HexUVLayout.HexTopTextureScale, tuv.y));
        uv.Add(new Vector2(tuv.x - h, tuv.y - h2));
        uv.Add(new Vector2(tuv.x + h, tuv.y - h2));
        uv.Add(new Vector2(tuv.x + HexUVLayout.HexTopTextureScale, tuv.y));
        uv.Add(new Vector2(tuv.x + h, tuv.y + h2));
        uv.Add(new Vector2(tuv.x - h, tuv.y + h2));
        
        // Moving the first UV to the end once per rotation step shifts the texture by one corner,
        // or 60 degrees; with rotation 2, p0 gets the UV first made for p2. A rotation of 0 or
        // less leaves them as built.
        for (int i = 0; i < hex.rotation; ++i)
        {
            uv.Add(uv[0]);
            uv.RemoveAt(0);
        }

        // The side pattern for neighbour i is faces[i+1], so faces needs at least seven entries;
        // faces[0] is the top pattern.
        CreateSideFaceUV(ref uv, hex, hexes[0], hex.faces[1]);
        CreateSideFaceUV(ref uv, hex, hexes[1], hex.faces[2]);
        CreateSideFaceUV(ref uv, hex, hexes[2], hex.faces[3]);
        CreateSideFaceUV(ref uv, hex, hexes[3], hex.faces[4]);
        CreateSideFaceUV(ref uv, hex, hexes[4], hex.faces[5]);
        CreateSideFaceUV(ref uv, hex, hexes[5], hex.faces[6]);

        return uv.ToArray();
    }

    private int[] CreateTriangles(Hex hex, Hex[] hexes)
    {
        //triangles
        List<int> triangles = new List<int>
            {
                0, 1, 2,
                0, 2, 3,
                0, 3, 5,
                3, 4, 5,
            };

        // The four triangles above cover the six top corners, so wall vertices start at index 6,
        // as in CreateVertices; each side call returns the index after its own vertices.
        int nextVertex = 6;

        // add bar triangles
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[0], nextVertex);
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[1], nextVertex);
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[2], nextVertex);
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[3], nextVertex);
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[4], nextVertex);
        nextVertex = CreateSideFaceTriangles(ref triangles, hex, hexes[5], nextVertex);

        return triangles.ToArray();
    }
    #endregion

    #region vertex helpers
    /// <summary>
    /// Wall vertices are relative to the top face, so Y runs from 0 down to hTo - hFrom. A wall
    /// with k segment breaks gets 12 + 4k vertices. These are the top edge pair, then each break as
    /// two pairs at one height so each segment has its own UVs, then the bottom pair. Last come two
    /// trim strips half a step tall at the wall's top and bottom, whose edge away from the rim lies
    /// 1% further from the centre.
    /// </summary>
    private void CreateSideFaceVertices(ref List<Vector3> vertices, Hex top, Hex side, Vector3 p0, Vector3 p1)
    {
        if (side != null && !side.empty)
        {
            var hFrom = hexData.GetHexHeight(top);
            var hTo = hexData.GetHexHeight(side);

            if (hFrom > hTo)
            {
                vertices.Add(p0);
                vertices.Add(p1);

                if (hFrom - hTo > hexData.hexStep)
                {
                    // Breaks fall every 5 steps below the top: with hexStep 1, hFrom 12 and hTo 0,
                    // pairs go in at Y -5 and -10, and the loop ends at h = -3, giving segments 12
                    // to 7, 7 to 2 and 2 to 0.
                    var h = hFrom - hexData.hexStep * 5;

                    while (h > hTo)
                    {
                        vertices.Add(new Vector3(p0.x, h - hFrom, p0.z));
                        vertices.Add(new Vector3(p1.x, h - hFrom, p1.z));
                        vertices.Add(new Vector3(p0.x, h - hFrom, p0.z));
                        vertices.Add(new Vector3(p1.x, h - hFrom, p1.z));

                        h -= hexData.hexStep * 5;
                    }
                }
                vertices.Add(new Vector3(p0.x, hTo - hFrom, p0.z));
                vertices.Add(new Vector3(p1.x, hTo - hFrom, p1.z));

                vertices.Add(new Vector3(p0.x, 0, p0.z));
                vertices.Add(new Vector3(p1.x, 0, p1.z));

                vertices.Add(new Vector3(p0.x * 1.01f, -0.5f * hexData.hexStep, p0.z * 1.01f));
                vertices.Add(new Vector3(p1.x * 1.01f, -0.5f * hexData.hexStep, p1.z * 1.01f));
                vertices.Add(new Vector3(p0.x * 1.01f, hTo - hFrom + 0.5f * hexData.hexStep, p0.z * 1.01f));
                vertices.Add(new Vector3(p1.x * 1.01f, hTo - hFrom + 0.5f * hexData.hexStep, p1.z * 1.01f));

                vertices.Add(new Vector3(p0.x, hTo - hFrom, p0.z));
                vertices.Add(new Vector3(p1.x, hTo - hFrom, p1.z));
            }
        }
    }

    private void CreateSideFaceUV(ref List<Vector2> uv, Hex top, Hex side, Hex.Pattern pattern)
    {
        if (side != null && !side.empty)
        {
            var hFrom = hexData.GetHexHeight(top);
            var hTo = hexData.GetHexHeight(side);

            if (hFrom > hTo)
            {
                // Every segment reuses the same bar texture strip, starting at ruv and 5 side
                // steps tall, so tall walls repeat it rather than stretch it.
                var ruv = HexUVLayout.GetSideBarTexturePosition(pattern);
                uv.Add(new Vector2(ruv.x, ruv.y));
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y));

                var h = hFrom - hexData.hexStep * 5;

                if (hFrom - hTo > hexData.hexStep)
                {
                    while (h > hTo)
                    {
                        uv.Add(new Vector2(ruv.x, ruv.y - HexUVLayout.HexSideTextureStep * 5));
                        uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y - HexUVLayout.HexSideTextureStep * 5));
                        uv.Add(new Vector2(ruv.x, ruv.y));
                        uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y));

                        h -= hexData.hexStep * 5;
                    }
                }

                // h is now five steps below the last segment's top, so 5 + (h - hTo) / hexStep is
                // that segment's length in steps. In the example above, h = -3 gives 2, so V ends
                // 2 side steps below ruv. Without the loop, for example with hFrom 1, hTo 0.5 and
                // hexStep 1, h = -4 gives 0.5.
                uv.Add(new Vector2(ruv.x, ruv.y - HexUVLayout.HexSideTextureStep * (5.0f + (h-hTo) / hexData.hexStep)));
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y - HexUVLayout.HexSideTextureStep * (5.0f + (h-hTo) / hexData.hexStep)));

                // The top trim takes the tile's own top pattern and the bottom trim takes the
                // neighbour's; each spans half a side step of V to match its half-step height.
                pattern = top.faces[0];
                ruv = HexUVLayout.GetSideBlockTexturePosition(pattern);
                uv.Add(ruv);
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y));
                uv.Add(new Vector2(ruv.x, ruv.y - HexUVLayout.HexSideTextureStep * 0.5f));
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y - HexUVLayout.HexSideTextureStep * 0.5f));

                pattern = side.faces[0];
                ruv = HexUVLayout.GetSideBlockTexturePosition(pattern);
                uv.Add(new Vector2(ruv.x, ruv.y - HexUVLayout.HexSideTextureStep * 0.5f));
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y - HexUVLayout.HexSideTextureStep * 0.5f));
                uv.Add(new Vector2(ruv.x, ruv.y - HexUVLayout.HexSideTextureStep));
                uv.Add(new Vector2(ruv.x + HexUVLayout.HexTopTextureScale, ruv.y - HexUVLayout.HexSideTextureStep));
            }
        }
    }

    /// <summary>
    /// Returns the next free vertex index. Each quad here uses four vertices as two triangles: (nextVertex,
    /// nextVertex+2, nextVertex+1) and (nextVertex+1, nextVertex+2, nextVertex+3).
    /// </summary>
    private int CreateSideFaceTriangles(ref List<int> triangles, Hex top, Hex side, int nextVertex)
    {
        if (side != null && !side.empty)
        {
            var hFrom = hexData.GetHexHeight(top);
            var hTo = hexData.GetHexHeight(side);

            if (hFrom > hTo)
            {
                // This quad joins the top edge pair to the next pair down, either the first break
                // or the bottom. Each loop quad covers one later segment, and the two quads after
                // the loop are the top and bottom trim strips.
                triangles.Add(nextVertex);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 3);
                nextVertex += 4;

                if (hFrom - hTo > hexData.hexStep)
                {
                    var h = hFrom - hexData.hexStep * 5;
                    while (h > hTo)
                    {
                        triangles.Add(nextVertex);
                        triangles.Add(nextVertex + 2);
                        triangles.Add(nextVertex + 1);
                        triangles.Add(nextVertex + 1);
                        triangles.Add(nextVertex + 2);
                        triangles.Add(nextVertex + 3);
                        nextVertex += 4;

                        h -= hexData.hexStep * 5;
                    }
                }

                triangles.Add(nextVertex);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 3);
                nextVertex += 4;

                triangles.Add(nextVertex);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 1);
                triangles.Add(nextVertex + 2);
                triangles.Add(nextVertex + 3);
                nextVertex += 4;
            }
        }

        return nextVertex;
    }
    #endregion
}
