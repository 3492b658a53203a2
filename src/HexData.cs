using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hex grid of a map, whose public fields are part of the map file. Hexes are flat-topped
/// (corners at ±hexScale on x, as the mesh builders draw them) and stored row-major, id = y *
/// mapWidth + x, with row 0 at the bottom (lowest z). Columns are 1.5 hexScale apart on x, rows
/// √3 hexScale apart on z, and odd columns sit half a row higher. The maths runs on axial
/// coordinates (a, b) = (x, y - x/2), in which every neighbour is a fixed step.
/// </summary>
[Serializable]
public sealed class HexData : IEnumerable<Hex>
{
	private const float SQRT_3 = 1.7320508f;

	/// <summary>
	/// Axial step to neighbour direction i, the edge between top corners i and i+1: 0 is -x+z,
	/// 1 is +z, 2 is +x+z, 3 is +x-z, 4 is -z and 5 is -x-z. Directions i and i+3 are opposite.
	/// </summary>
	private static readonly int[,] Directions = { { -1, 1 }, { 0, 1 }, { 1, 0 }, { 1, -1 }, { 0, -1 }, { -1, 0 } };

	public float hexScale;
	public float hexStep;
	public int mapWidth;
	public int mapHeight;
	public Hex[] hexGrid;

	public HexData()
	{
	}

	/// <summary>
	/// Every cell starts as a filled, flat tile.
	/// </summary>
	public HexData(float scale, float step, int width, int height)
	{
		hexScale = scale;
		hexStep = step;
		mapWidth = width;
		mapHeight = height;
		hexGrid = NewGrid(width * height);
	}

	public IEnumerator<Hex> GetEnumerator()
	{
		return ((IEnumerable<Hex>)hexGrid).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return hexGrid.GetEnumerator();
	}

	public HexData Clone()
	{
		HexData clone = (HexData)MemberwiseClone();
		clone.hexGrid = Array.ConvertAll(hexGrid, hex => hex.Clone());
		return clone;
	}

	/// <summary>
	/// Null for an id outside the grid.
	/// </summary>
	public Hex GetHex(int id)
	{
		return (id >= 0 && id < hexGrid.Length) ? hexGrid[id] : null;
	}

	public Hex GetHexAt(Coord2 coord)
	{
		bool inside = coord.x >= 0 && coord.x < mapWidth && coord.y >= 0 && coord.y < mapHeight;
		return inside ? hexGrid[coord.y * mapWidth + coord.x] : null;
	}

	/// <summary>
	/// Puts the hex into the slot of its id, replacing what was there (undo restores snapshots so).
	/// </summary>
	public void SetHex(Hex hex)
	{
		hexGrid[hex.id] = hex;
	}

	public Coord2 GetCoord(int id)
	{
		return new Coord2(id % mapWidth, id / mapWidth);
	}

	/// <summary>
	/// The centre on the ground plane: Vector2.y is world z.
	/// </summary>
	public Vector2 GetHexLocation(int id)
	{
		Coord2 c = GetCoord(id);
		return new Vector2(1.5f * hexScale * c.x, SQRT_3 * hexScale * (c.y + 0.5f * (c.x & 1)));
	}

	public Vector3 GetHexPosition(Hex hex)
	{
		Vector2 location = GetHexLocation(hex.id);
		return new Vector3(location.x, GetHexHeight(hex), location.y);
	}

	public Vector3 GetHexPosition(int id)
	{
		return GetHexPosition(GetHex(id));
	}

	/// <summary>
	/// The height rounded to whole hexSteps, so a change under half a step shows nothing.
	/// </summary>
	public float GetHexHeight(Hex hex)
	{
		return HeightLevel(hex) * hexStep;
	}

	/// <summary>
	/// Sign of the height difference in whole steps; 0 is the same level.
	/// </summary>
	public int CompareHexHeight(Hex a, Hex b)
	{
		return HeightLevel(a).CompareTo(HeightLevel(b));
	}

	/// <summary>
	/// The hex whose tile holds the world point (x, z), or null off the grid.
	/// </summary>
	public Hex FindHex(Vector2 location)
	{
		double a = location.x / (1.5 * hexScale);
		return GetHexAxial(RoundAxial(a, location.y / (SQRT_3 * hexScale) - a / 2));
	}

	/// <summary>
	/// Null when that side is off the grid.
	/// </summary>
	public Hex GetNeighbour(Hex hex, int dir)
	{
		Coord2 c = ToAxial(hex.id);
		return GetHexAxial(new Coord2(c.x + Directions[dir, 0], c.y + Directions[dir, 1]));
	}

	/// <summary>
	/// The neighbours on the grid, empty ones included, in direction order.
	/// </summary>
	public List<Hex> GetNeighbours(Hex hex)
	{
		List<Hex> neighbours = new List<Hex>(6);
		for (int dir = 0; dir < 6; ++dir)
		{
			Hex neighbour = GetNeighbour(hex, dir);
			if (neighbour != null)
			{
				neighbours.Add(neighbour);
			}
		}
		return neighbours;
	}

	public List<Hex> GetNeighbours(int hexID)
	{
		return GetNeighbours(GetHex(hexID));
	}

	/// <summary>
	/// The neighbours a unit can step to: filled, traversable and on the same height level.
	/// </summary>
	public List<Hex> GetTraversableNeighbours(Hex hex)
	{
		return GetNeighbours(hex).FindAll(n => !n.empty && n.traversable && CompareHexHeight(hex, n) == 0);
	}

	/// <summary>
	/// Steps between two hexes, ignoring what lies between.
	/// </summary>
	public int GetDistance(int a, int b)
	{
		Coord2 ca = ToAxial(a), cb = ToAxial(b);
		int da = cb.x - ca.x, db = cb.y - ca.y;
		return (Math.Abs(da) + Math.Abs(db) + Math.Abs(da + db)) / 2;
	}

	public int GetDistance(Hex a, Hex b)
	{
		return GetDistance(a.id, b.id);
	}

	/// <summary>
	/// Straight-line distance between centres, in hex steps (neighbours are 1 apart).
	/// </summary>
	public float GetAbstractDistance(int a, int b)
	{
		Coord2 ca = ToAxial(a), cb = ToAxial(b);
		int da = cb.x - ca.x, db = cb.y - ca.y;
		return Mathf.Sqrt(da * da + db * db + da * db);
	}

	/// <summary>
	/// Every hex within range steps of the centre, clipped to the grid; the centre comes first.
	/// Empty for an id off the grid.
	/// </summary>
	public List<Hex> GetHexesInHexagon(int hexID, int range)
	{
		List<Hex> hexes = new List<Hex>();
		Hex center = GetHex(hexID);
		if (center == null)
		{
			return hexes;
		}
		hexes.Add(center);
		Coord2 c = ToAxial(hexID);
		for (int da = -range; da <= range; ++da)
		{
			for (int db = Math.Max(-range, -da - range); db <= Math.Min(range, -da + range); ++db)
			{
				Hex hex = (da != 0 || db != 0) ? GetHexAxial(new Coord2(c.x + da, c.y + db)) : null;
				if (hex != null)
				{
					hexes.Add(hex);
				}
			}
		}
		return hexes;
	}

	public bool CheckLineOfSight(int from, int to)
	{
		return CheckLineOfSight(from, to, null);
	}

	public bool CheckLineOfSight(int from, int to, out List<Hex> hexesOnLine)
	{
		hexesOnLine = new List<Hex>();
		return CheckLineOfSight(from, to, hexesOnLine);
	}

	/// <summary>
	/// Sight runs from centre to centre. It is blocked by a filled hex between the two that doesn't
	/// let sight through (!los) or rises above the sight line (which goes from the height of one end
	/// to the other), and by a target hex that doesn't let sight through. Empty hexes (pits) don't
	/// block. hexesOnLine, when given, gets the hexes strictly between, in order from the start.
	/// </summary>
	public bool CheckLineOfSight(int from, int to, List<Hex> hexesOnLine)
	{
		Hex start = GetHex(from), end = GetHex(to);
		if (start == null || end == null)
		{
			return false;
		}
		Coord2 a = ToAxial(from), b = ToAxial(to);
		int steps = GetDistance(from, to);
		float h0 = GetHexHeight(start), h1 = GetHexHeight(end);
		bool clear = end.los || steps == 0;
		for (int i = 1; i < steps; ++i)
		{
			float t = (float)i / steps;
			// The small nudge keeps a line along a hex edge on one side of it.
			Hex hex = GetHexAxial(RoundAxial(a.x + (b.x - a.x) * (double)t + 1e-6, a.y + (b.y - a.y) * (double)t + 2e-6));
			if (hex == null)
			{
				continue;
			}
			if (hexesOnLine != null)
			{
				hexesOnLine.Add(hex);
			}
			if (!hex.empty && (!hex.los || GetHexHeight(hex) > h0 + (h1 - h0) * t))
			{
				clear = false;
			}
		}
		return clear;
	}

	/// <summary>
	/// Same convention as PropData.Resize: the new size is initial + left + right by initial + top +
	/// bottom, hexes shift by left and bottom and keep their contents, hexes falling outside are
	/// dropped and new cells are filled flat tiles. False, with nothing changed, for a size of 0.
	/// </summary>
	public bool Resize(int initialWidth, int initialHeight, int left, int top, int right, int bottom)
	{
		int width = initialWidth + left + right;
		int height = initialHeight + top + bottom;
		if (width <= 0 || height <= 0)
		{
			return false;
		}
		Hex[] grid = NewGrid(width * height);
		foreach (Hex hex in hexGrid)
		{
			int x = hex.id % initialWidth + left;
			int y = hex.id / initialWidth + bottom;
			if (0 <= x && x < width && 0 <= y && y < height)
			{
				hex.id = y * width + x;
				grid[hex.id] = hex;
			}
		}
		hexGrid = grid;
		mapWidth = width;
		mapHeight = height;
		return true;
	}

	private static Hex[] NewGrid(int count)
	{
		Hex[] grid = new Hex[count];
		for (int i = 0; i < count; ++i)
		{
			grid[i] = new Hex { id = i };
		}
		return grid;
	}

	private int HeightLevel(Hex hex)
	{
		return (int)Math.Round(hex.height / hexStep);
	}

	private Coord2 ToAxial(int id)
	{
		Coord2 c = GetCoord(id);
		return new Coord2(c.x, c.y - (c.x >> 1));
	}

	private Hex GetHexAxial(Coord2 axial)
	{
		return GetHexAt(new Coord2(axial.x, axial.y + (axial.x >> 1)));
	}

	/// <summary>
	/// The hex nearest to fractional axial coordinates (cube rounding).
	/// </summary>
	private static Coord2 RoundAxial(double a, double b)
	{
		double c = -a - b;
		double ra = Math.Round(a), rb = Math.Round(b), rc = Math.Round(c);
		double da = Math.Abs(ra - a), db = Math.Abs(rb - b), dc = Math.Abs(rc - c);
		if (da > db && da > dc)
		{
			ra = -rb - rc;
		}
		else if (db > dc)
		{
			rb = -ra - rc;
		}
		return new Coord2((int)ra, (int)rb);
	}
}
