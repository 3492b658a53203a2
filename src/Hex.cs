using System;

/// <summary>
/// One cell of the hex grid. Its public fields are part of the map file. An empty hex has no tile;
/// height is raw and HexData quantizes it to whole steps.
/// </summary>
[Serializable]
public sealed class Hex
{
	/// <summary>
	/// Tiles of the texture atlas (HexUVLayout).
	/// </summary>
	public enum Pattern
	{
		P0, P1, P2, P3, P4, P5, P6, P7, P8, P9, P10, P11, P12, P13, P14, P15, P16, P17, P18, P19,
		P20, P21, P22, P23, P24, P25, P26, P27, P28, P29, P30, P31, P32, P33, P34, P35, P36, P37, P38,
		P39, P40, P41, P42, P43, P44, P45, P46, P47, P48, P49, P50, P51, P52, P53, P54, P55, P56, P57,
		P58, P59, P60, P61, P62, P63, P64, P65, P66, P67, P68, P69, P70, P71, P72, P73, P74, P75
	}

	public int id;
	public bool empty;
	public bool traversable;
	public bool los;
	public float height;
	/// <summary>
	/// Turns the top texture in 60 degree steps.
	/// </summary>
	public int rotation;
	/// <summary>
	/// [0] is the top; [1..6] are the walls toward neighbour directions 0..5.
	/// </summary>
	public Pattern[] faces;

	public Hex()
	{
		Reset();
	}

	/// <summary>
	/// The default filled tile: flat, walkable, letting sight through, pattern P0 everywhere. The
	/// id is kept.
	/// </summary>
	public void Reset()
	{
		empty = false;
		traversable = true;
		los = true;
		height = 0f;
		rotation = 0;
		faces = new Pattern[7];
	}

	public Hex Clone()
	{
		Hex clone = (Hex)MemberwiseClone();
		clone.faces = (Pattern[])faces.Clone();
		return clone;
	}
}

/// <summary>
/// One pickable face of a tile: face 0 is the top, 1..6 the walls toward neighbours 0..5. A hexID
/// of -1 names no face.
/// </summary>
public sealed class HexFace
{
	public int hexID;
	public int faceID;

	public HexFace(int hexID, int faceID)
	{
		this.hexID = hexID;
		this.faceID = faceID;
	}
}
