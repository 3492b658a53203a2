/*
 * Keeps lighting and lightmapping setups in collections sorted by name, and keeps each lighting
 * setup's lights sorted by id. Lookups and inserts use binary search, so entries must be added
 * through AddLight, AddLighting or AddLightmapping; writing to the lists directly would break
 * later searches. LightData stores names and instances in parallel lists, where index i of one
 * matches index i of the other. The GetDefault methods create and register a new entry when none
 * named "Default" is found. Clone builds a deep copy by re-adding cloned entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class LightingInstance
{
	public string name;
	/// <summary>
	/// Source of light ids: AddLight takes one for each light it stores, and RemoveLight hands the
	/// id back through PutID.
	/// </summary>
	public IDGenerator idGen;
	/// <summary>
	/// Sorted ascending by id. GetLight, AddLight and RemoveLight binary-search this list and
	/// depend on that order.
	/// </summary>
	public List<MMLight> lights;

	public LightingInstance()
	{
		this.name = "Default";
		this.idGen = new IDGenerator();
		this.lights = new List<MMLight>();
	}
	
	public LightingInstance(string name) : this()
	{
		this.name = name;
	}
	
	public MMLight GetLight(int id)
	{
		int i = lights.BinarySearch(id, CompareLightByID);
		if (i >= 0)
		{
			return lights[i];
		}
		return null;
	}
	
	public void AddLight(MMLight light)
	{
		// Any id already on the light is overwritten, so a cloned light passed in here gets a
		// fresh id.
		light.id = idGen.GetID();
		int i = lights.BinarySearch(light.id, CompareLightByID);
		// A negative result is the bitwise complement of the insertion point. With ids [1,3,5],
		// adding 4 gives ~2 and the light is inserted at index 2. Adding 7 gives ~3, which equals
		// Count, so the light is appended.
		if (i >= 0)
		{
			// An existing entry with the same id is replaced rather than duplicated.
			lights[i] = light;
		}
		else if (~i < lights.Count)
		{
			lights.Insert(~i, light);
		}
		else
		{
			lights.Add(light);
		}
	}
	
	public void RemoveLight(int id)
	{
		int i = lights.BinarySearch(id, CompareLightByID);
		if (i >= 0)
		{
			lights.RemoveAt(i);
			// The id is released only when a light was actually found and removed.
			idGen.PutID(id);
		}
	}
	
	public LightingInstance Clone()
	{
		LightingInstance clone = new LightingInstance(this.name);
		// The generator is cloned along with the lights, so each copied light keeps its old id
		// and the copy reserves the same ids as the original.
		clone.idGen = this.idGen.Clone();
		foreach (MMLight light in this.lights)
		{
			clone.lights.Add(light.Clone());
		}
		return clone;
	}
	
	/// <summary>
	/// Lets the id-sorted list be searched with a bare int key. The result is negative when the key
	/// sorts before the light's id.
	/// </summary>
	private static int CompareLightByID(int id, MMLight light)
	{
		return id.CompareTo(light.id);
	}
}

[Serializable]
public sealed class LightData
{
	/// <summary>
	/// lightmapNames[i] names lightmapInsts[i]. Both lists stay the same length and are sorted by
	/// the default string comparer.
	/// </summary>
	public List<string> lightmapNames;
	public List<LightmappingInstance> lightmapInsts;
	/// <summary>
	/// Paired with lightInsts by index, in the same way as lightmapNames and lightmapInsts.
	/// </summary>
	public List<string> lightNames;
	public List<LightingInstance> lightInsts;
	
	public LightData()
	{
		this.lightmapNames = new List<string>();
		this.lightmapInsts = new List<LightmappingInstance>();
		this.lightNames = new List<string>();
		this.lightInsts = new List<LightingInstance>();
	}
	
	public LightingInstance GetLighting(string name)
	{
		int i = lightNames.BinarySearch(name);
		if (i >= 0)
		{
			return lightInsts[i];
		}
		return null;
	}
	
	public LightingInstance GetDefaultLighting()
	{
		LightingInstance inst = GetLighting("Default");
		// The new instance carries its constructor name "Default", so later calls find this same
		// instance.
		if (inst == null)
		{
			inst = new LightingInstance();
			AddLighting(inst);
		}
		return inst;
	}
	
	public void AddLighting(LightingInstance inst)
	{
		// The ~i branch assumes the name and instance lists have equal length, and inserts into
		// both at the same index to keep them paired. For a name already present, only the
		// instance is replaced.
		int i = lightNames.BinarySearch(inst.name);
		if (i >= 0)
		{
			lightInsts[i] = inst;
		}
		else if (~i < lightInsts.Count)
		{
			lightInsts.Insert(~i, inst);
			lightNames.Insert(~i, inst.name);
		}
		else
		{
			lightInsts.Add(inst);
			lightNames.Add(inst.name);
		}
	}	
	
	public LightmappingInstance GetLightmapping(string name)
	{
		int i = lightmapNames.BinarySearch(name);
		if (i >= 0)
		{
			return lightmapInsts[i];
		}
		return null;
	}
	
	public LightmappingInstance GetDefaultLightmapping()
	{
		LightmappingInstance inst = GetLightmapping("Default");
		// If nothing named "Default" exists, a new LightmappingInstance is added under whatever
		// name it carries.
		if (inst == null)
		{
			inst = new LightmappingInstance();
			AddLightmapping(inst);
		}
		return inst;
	}
	
	public void AddLightmapping(LightmappingInstance inst)
	{
		int i = lightmapNames.BinarySearch(inst.name);
		if (i >= 0)
		{
			lightmapInsts[i] = inst;
		}
		else if (~i < lightmapInsts.Count)
		{
			lightmapInsts.Insert(~i, inst);
			lightmapNames.Insert(~i, inst.name);
		}
		else
		{
			lightmapInsts.Add(inst);
			lightmapNames.Add(inst.name);
		}
	}
	
	/// <summary>
	/// Reorders each lightmapping instance's hexInfo and propInfo by LightmapInfo.CompareTo and
	/// stores the sorted lists back.
	/// </summary>
	public void Sort()
	{
		foreach (LightmappingInstance inst in this.lightmapInsts)
		{
			inst.hexInfo = MergeSort(inst.hexInfo);
			inst.propInfo = MergeSort(inst.propInfo);
		}
	}
	
	public LightData Clone()
	{
		LightData clone = new LightData();
		// Entries are re-added through the Add methods, which rebuild the name lists from each
		// clone's own name.
		foreach (LightmappingInstance inst in this.lightmapInsts)
		{
			clone.AddLightmapping(inst.Clone());
		}
		foreach (LightingInstance inst in this.lightInsts)
		{
			clone.AddLighting(inst.Clone());
		}
		return clone;
	}
	
	/// <summary>
	/// Top-down merge sort. GetRange copies each half, so the caller's list is not consumed. Lists
	/// with 0 or 1 elements are returned as the same object.
	/// </summary>
	private static List<LightmapInfo> MergeSort(List<LightmapInfo> list)
	{
		if (list.Count <= 1)
		{
			return list;
		}
		List<LightmapInfo> left = list.GetRange(0, list.Count / 2);
		List<LightmapInfo> right = list.GetRange(left.Count, list.Count - left.Count);
		return Merge(MergeSort(left), MergeSort(right));
	}
	
	private static List<LightmapInfo> Merge(List<LightmapInfo> left, List<LightmapInfo> right)
	{
		List<LightmapInfo> result = new List<LightmapInfo>();
		// Takes items from the front of both inputs; whatever is left in one of them is appended
		// in order below.
		while (left.Count > 0 && right.Count > 0)
		{
			// Taking from left on ties (<= 0) keeps equal elements in their original order, which
			// makes the sort stable.
			if (left[0].CompareTo(right[0]) <= 0)
			{
				result.Add(left[0]);
				left.RemoveAt(0);
			}
			else
			{
				result.Add(right[0]);
				right.RemoveAt(0);
			}
		}
		result.AddRange(left);
		result.AddRange(right);
		return result;
	}
}
