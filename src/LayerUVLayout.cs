/*
 * Maps layer ids 0 to 9 to the UV offset of a 256-pixel block in a 1024-pixel texture, which forms
 * a four-by-four grid in UV space. The ids are not in grid order, and unknown ids fall back to
 * (0,0).
 */
using Ionic.Zlib;
using LitJson;
using UnityEngine;

public static class LayerUVLayout
{
    public static readonly float TextureSize = 1024f;
    /// <summary>
    /// 256 / 1024 = 0.25, the UV width and height of one block.
    /// </summary>
    public static readonly float BlockSize = 256f / TextureSize;

    /// <summary>
    /// Offsets are pixel positions divided by TextureSize. For example, Layer2 at pixel (768, 256)
    /// becomes (0.75, 0.25).
    /// </summary>
    public static readonly Vector2 Layer0 = new Vector2(0    / TextureSize, 512f / TextureSize);
    public static readonly Vector2 Layer1 = new Vector2(0    / TextureSize, 0f / TextureSize);
    public static readonly Vector2 Layer2 = new Vector2(768f / TextureSize, 256f / TextureSize);
    public static readonly Vector2 Layer3 = new Vector2(256f / TextureSize, 256f / TextureSize);
    public static readonly Vector2 Layer4 = new Vector2(512f / TextureSize, 0f / TextureSize);
    public static readonly Vector2 Layer5 = new Vector2(0    / TextureSize, 256f / TextureSize);
    public static readonly Vector2 Layer6 = new Vector2(512f / TextureSize, 256f / TextureSize);
    public static readonly Vector2 Layer7 = new Vector2(0    / TextureSize, 768f / TextureSize);
    public static readonly Vector2 Layer8 = new Vector2(256f / TextureSize, 0f / TextureSize);
    public static readonly Vector2 Layer9 = new Vector2(768f / TextureSize, 0f / TextureSize);


    public static Vector2 GetTexturePosition(int id)
    {
        switch (id)
        {
            case 0:
                return LayerUVLayout.Layer0;
            case 1:
                return LayerUVLayout.Layer1;
            case 2:
                return LayerUVLayout.Layer2;
            case 3:
                return LayerUVLayout.Layer3;
            case 4:
                return LayerUVLayout.Layer4;
            case 5:
                return LayerUVLayout.Layer5;
            case 6:
                return LayerUVLayout.Layer6;
            case 7:
                return LayerUVLayout.Layer7;
            case 8:
                return LayerUVLayout.Layer8;
            case 9:
                return LayerUVLayout.Layer9;
            // Any id outside 0 to 9 gets (0,0), the same block as Layer1.
            default:
                return Vector2.zero;
        }
    }
}
