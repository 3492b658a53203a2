/*
 * Turns a selected hex face into outline points, using HexData's positions, heights and hexScale,
 * with the 2D hex location's y used as world z. Face 0 is the top and yields the six corners at
 * the hex's height. Faces 1 to 6 are the sides. A side only yields points when the neighbour on
 * that side is lower, and then it gives a four-point quad spanning the drop. Every other case
 * returns null.
 */
using UnityEngine;

public class HexWireframeBuilder
{
    private HexData hexData;

    public HexWireframeBuilder(HexData data)
    {
        this.hexData = data;
    }

    /// <summary>
    /// 0.5235988 is 30 degrees in radians. With hexScale as the centre-to-corner distance, the
    /// corners lie at (±hexScale, 0) and (±hexScale·sin30, ±hexScale·cos30). For hexScale 2 these
    /// give 1 and about 1.732.
    /// </summary>
    private static readonly float SIN_30 = Mathf.Sin(0.5235988f);
    private static readonly float COS_30 = Mathf.Cos(0.5235988f);

    /// <summary>
    /// Creates a collection of points to define a wireframe object
    /// </summary>
    public Vector3[] CreateWireframe(HexFace face)
    {
        // A hexID of -1 means no hex and falls through to null.
        if (face.hexID != -1)
        {
            int hexId = face.hexID;
            int faceId = face.faceID;

            var hex = hexData.GetHex(hexId);
            if (faceId == 0)
            {
                return CreateTopWireframe(hex);
            }
            float hexHeight = hexData.GetHexHeight(hex);

            // Side faces 1 to 6 map to neighbour directions 0 to 5. An equal or higher neighbour
            // skips the block below and returns null.
            var hexBelow = hexData.GetNeighbour(hex, faceId - 1);
            float belowHexHeight = hexData.GetHexHeight(hexBelow);

            // Check only for cliff falls (won't draw any other wireframe)
            if (hexHeight > belowHexHeight)
            {
                float interiorSpace = SIN_30 * hexData.hexScale;
                float radiusToCorner = COS_30 * hexData.hexScale;

                var hexPos = hexData.GetHexLocation(hexId);

                // Points 0 and 1 are the edge at this hex's height. Points 2 and 3 have the same x
                // and z at the neighbour's height.
                var wireframePoints = new Vector3[4];

                // Side n uses top corners n-1 and n from CreateTopWireframe. For example, face 2
                // is the +z edge from (-interiorSpace, +radiusToCorner) to (+interiorSpace,
                // +radiusToCorner). A faceId outside 1 to 6 leaves four zero vectors.
                switch (faceId)
                {
                    case 1:
                        wireframePoints[0] = new Vector3(hexPos.x - hexData.hexScale, hexHeight, hexPos.y);
                        wireframePoints[1] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[2] = new Vector3(hexPos.x - hexData.hexScale, belowHexHeight, hexPos.y);
                        wireframePoints[3] = new Vector3(hexPos.x - interiorSpace, belowHexHeight, hexPos.y + radiusToCorner);
                        break;
                    case 2:
                        wireframePoints[0] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[1] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[2] = new Vector3(hexPos.x - interiorSpace, belowHexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[3] = new Vector3(hexPos.x + interiorSpace, belowHexHeight, hexPos.y + radiusToCorner);
                        break;
                    case 3:
                        wireframePoints[0] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[1] = new Vector3(hexPos.x + hexData.hexScale, hexHeight, hexPos.y);
                        wireframePoints[2] = new Vector3(hexPos.x + interiorSpace, belowHexHeight, hexPos.y + radiusToCorner);
                        wireframePoints[3] = new Vector3(hexPos.x + hexData.hexScale, belowHexHeight, hexPos.y);
                        break;
                    case 4:
                        wireframePoints[0] = new Vector3(hexPos.x + hexData.hexScale, hexHeight, hexPos.y);
                        wireframePoints[1] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[2] = new Vector3(hexPos.x + hexData.hexScale, belowHexHeight, hexPos.y);
                        wireframePoints[3] = new Vector3(hexPos.x + interiorSpace, belowHexHeight, hexPos.y - radiusToCorner);
                        break;
                    case 5:
                        wireframePoints[0] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[1] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[2] = new Vector3(hexPos.x + interiorSpace, belowHexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[3] = new Vector3(hexPos.x - interiorSpace, belowHexHeight, hexPos.y - radiusToCorner);
                        break;
                    case 6:
                        wireframePoints[0] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[1] = new Vector3(hexPos.x - hexData.hexScale, hexHeight, hexPos.y);
                        wireframePoints[2] = new Vector3(hexPos.x - interiorSpace, belowHexHeight, hexPos.y - radiusToCorner);
                        wireframePoints[3] = new Vector3(hexPos.x - hexData.hexScale, belowHexHeight, hexPos.y);
                        break;
                }
                return wireframePoints;
            }
        }
        return null;
    }

    /// <summary>
    /// Creates a collection of points to define the wireframe of a top hex face
    /// </summary>
    public Vector3[] CreateTopWireframe(Hex hex)
    {
        // Corners run around the hex from -x through the +z side to +x and back along the -z side.
        // Consecutive corners k and k+1, wrapping at the end, bound side face k+1, which matches
        // CreateWireframe.
        float interiorSpace = SIN_30 * hexData.hexScale;
        float radiusToCorner = COS_30 * hexData.hexScale;

        var hexPos = hexData.GetHexLocation(hex.id);
        float hexHeight = hexData.GetHexHeight(hex);
        var wireframePoints = new Vector3[6];
        // For a hex at (0,0) with hexScale 1 and height h, the corners are (-1,h,0),
        // (-0.5,h,0.866), (0.5,h,0.866), (1,h,0), (0.5,h,-0.866) and (-0.5,h,-0.866).
        wireframePoints[0] = new Vector3(hexPos.x - hexData.hexScale, hexHeight, hexPos.y);
        wireframePoints[1] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y + radiusToCorner);
        wireframePoints[2] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y + radiusToCorner);
        wireframePoints[3] = new Vector3(hexPos.x + hexData.hexScale, hexHeight, hexPos.y);
        wireframePoints[4] = new Vector3(hexPos.x + interiorSpace, hexHeight, hexPos.y - radiusToCorner);
        wireframePoints[5] = new Vector3(hexPos.x - interiorSpace, hexHeight, hexPos.y - radiusToCorner);
        return wireframePoints;
    }
}
