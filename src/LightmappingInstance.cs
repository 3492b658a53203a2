using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One named lightmap bake: textureCount Far/Near texture pairs, the lightmap of each hex and prop
/// renderer, and the light probe groups (kept sorted by id, ids from idGen). hexInfo and propInfo
/// are sorted by owner id (LightData.Sort); a prop has one info per child renderer, in child order.
/// </summary>
[Serializable]
public sealed class LightmappingInstance
{
	public string name;
	public int textureCount;
	public IDGenerator idGen;
	public List<LightmapInfo> hexInfo;
	public List<LightmapInfo> propInfo;
	public List<MMLightProbeGroup> probeGroups;

	public LightmappingInstance()
	{
		this.name = "Default";
		this.idGen = new IDGenerator();
		this.hexInfo = new List<LightmapInfo>();
		this.propInfo = new List<LightmapInfo>();
		this.probeGroups = new List<MMLightProbeGroup>();
	}

	/// <summary>
	/// Gives the group a fresh id and inserts it in id order.
	/// </summary>
	public void AddProbeGroup(MMLightProbeGroup probeGroup)
	{
		probeGroup.id = idGen.GetID();
		int i = probeGroups.BinarySearch(probeGroup);
		probeGroups.Insert(i >= 0 ? i : ~i, probeGroup);
	}

	public void RemoveProbeGroup(int id)
	{
		int i = probeGroups.FindIndex(g => g.id == id);
		if (i >= 0)
		{
			probeGroups.RemoveAt(i);
			idGen.PutID(id);
		}
	}

	public LightmappingInstance Clone()
	{
		LightmappingInstance clone = new LightmappingInstance();
		clone.name = this.name;
		clone.textureCount = this.textureCount;
		clone.idGen = this.idGen.Clone();
		clone.hexInfo = this.hexInfo.ConvertAll(info => info.Clone());
		clone.propInfo = this.propInfo.ConvertAll(info => info.Clone());
		clone.probeGroups = this.probeGroups.ConvertAll(group => group.Clone());
		return clone;
	}

	/// <summary>
	/// Null when the hex has no lightmap.
	/// </summary>
	public LightmapInfo GetHexInfo(int hexID)
	{
		int i = FirstIndex(hexInfo, hexID);
		return i < hexInfo.Count && hexInfo[i].id == hexID ? hexInfo[i] : null;
	}

	/// <summary>
	/// Null when the prop has no lightmap.
	/// </summary>
	public List<LightmapInfo> GetPropInfos(int propID)
	{
		int i = FirstIndex(propInfo, propID);
		int end = i;
		while (end < propInfo.Count && propInfo[end].id == propID)
		{
			++end;
		}
		return end > i ? propInfo.GetRange(i, end - i) : null;
	}

	/// <summary>
	/// Index of the first info whose id is not below id, in a list sorted by id.
	/// </summary>
	private static int FirstIndex(List<LightmapInfo> infos, int id)
	{
		int low = 0, high = infos.Count;
		while (low < high)
		{
			int middle = (low + high) / 2;
			if (infos[middle].id < id)
				low = middle + 1;
			else
				high = middle;
		}
		return low;
	}
}

/// <summary>
/// The lightmap of one renderer of a hex or prop, copied onto Renderer.lightmapIndex and
/// lightmapTilingOffset. Infos order by owner id only, so the stable sort keeps a prop's renderers
/// in order.
/// </summary>
[Serializable]
public sealed class LightmapInfo : IComparable<LightmapInfo>
{
	/// <summary>
	/// The hex id or prop id owning the renderer.
	/// </summary>
	public int id;
	public int lightmapIndex;
	public Vector4 lightmapTilingOffset;

	public LightmapInfo Clone()
	{
		return (LightmapInfo)MemberwiseClone();
	}

	public int CompareTo(LightmapInfo other)
	{
		return id.CompareTo(other.id);
	}
}
