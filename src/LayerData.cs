using System;
using System.Collections.Generic;

/// <summary>
/// A hex's editor layer; layerID -1 takes the hex out of every layer.
/// </summary>
[Serializable]
public sealed class HexLayer
{
	public int hexID;
	public int layerID;

	public HexLayer(int hexID, int layerID)
	{
		this.hexID = hexID;
		this.layerID = layerID;
	}
}

/// <summary>
/// The editor's 10 layers (ids 0..9); each hex is in at most one. A hidden layer hides its hexes'
/// meshes and a frozen one blocks every edit of its hexes. The public fields are part of the map
/// file.
/// </summary>
[Serializable]
public sealed class LayerData
{
	/// <summary>
	/// Indexed by hex id; -1 is no layer.
	/// </summary>
	public int[] hexLayerIDs;
	public bool[] hiddenLayers = new bool[10];
	public bool[] frozenLayers = new bool[10];
	/// <summary>
	/// Editor overlays: layer indicators, not-traversable and not-LOS markers.
	/// </summary>
	public bool showLayer = true;
	public bool showTraversable = true;
	public bool showLOS = true;

	public LayerData()
	{
	}

	public LayerData(int hexCount)
	{
		hexLayerIDs = NewLayerIDs(hexCount);
	}

	public int GetHexLayerID(int hexID)
	{
		return hexLayerIDs[hexID];
	}

	public bool IsHiddenLayer(int layerID)
	{
		return layerID >= 0 && hiddenLayers[layerID];
	}

	public bool IsHiddenHex(int hexID)
	{
		return IsHiddenLayer(GetHexLayerID(hexID));
	}

	public bool IsFrozenHex(int hexID)
	{
		int layerID = GetHexLayerID(hexID);
		return layerID >= 0 && frozenLayers[layerID];
	}

	/// <summary>
	/// Writes the layers and tells the editor renderers with an UpdateLayersEvent.
	/// </summary>
	public void UpdateHexLayers(ICollection<HexLayer> hexLayers)
	{
		foreach (HexLayer hexLayer in hexLayers)
		{
			hexLayerIDs[hexLayer.hexID] = hexLayer.layerID;
		}
		EventManager.Instance.SendEvent(new UpdateLayersEvent(new List<HexLayer>(hexLayers)));
	}

	/// <summary>
	/// Same convention as PropData.Resize; new hexes have no layer.
	/// </summary>
	public bool Resize(int initialWidth, int initialHeight, int left, int top, int right, int bottom)
	{
		int width = initialWidth + left + right;
		int height = initialHeight + top + bottom;
		if (width <= 0 || height <= 0)
		{
			return false;
		}
		int[] ids = NewLayerIDs(width * height);
		for (int id = 0; id < hexLayerIDs.Length; ++id)
		{
			int x = id % initialWidth + left;
			int y = id / initialWidth + bottom;
			if (0 <= x && x < width && 0 <= y && y < height)
			{
				ids[y * width + x] = hexLayerIDs[id];
			}
		}
		hexLayerIDs = ids;
		return true;
	}

	private static int[] NewLayerIDs(int count)
	{
		int[] ids = new int[count];
		for (int i = 0; i < count; ++i)
		{
			ids[i] = -1;
		}
		return ids;
	}
}
