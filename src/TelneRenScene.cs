/*
 * Stores prop, hex, light and light probe group entities by integer id. Each kind is kept as a
 * sorted id list with an entity list at matching positions. Lookups binary-search the id list, and
 * the Add methods insert, replace or remove entries so that both lists stay aligned and sorted.
 * The saved copy of the scene is found through an object named TelneRenScene.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class TelneRenScene : MonoBehaviour
{
	public List<int>	propIds = new List<int>();
	public List<PropEntity> props = new List<PropEntity>();
	public List<int>	hexIds = new List<int>();
	public List<HexEntity> hexes = new List<HexEntity>();
	public List<int>	lightIds = new List<int>();
	public List<LightEntity> lights = new List<LightEntity>();
	public List<int>	probeGroupIds = new List<int>();
	public List<LightProbeGroupEntity> probeGroups = new List<LightProbeGroupEntity>();

	public static TelneRenScene SavedScene
	{
		get
		{
			// Each call searches the scene by name and returns null when no such object exists.
			GameObject telneRenScene = GameObject.Find("TelneRenScene");
			if (telneRenScene != null)
				return telneRenScene.GetComponent<TelneRenScene>();
			return null;
		}
	}
	
	public PropEntity GetPropEntity(int id)
	{
		// Binary search needs propIds sorted and aligned with props, so any direct edit of these
		// public lists must keep that order.
		int index = propIds.BinarySearch(id);
		if(index >= 0)
		{
			return props[index];
		}
		return null;
	}
	
	public void AddPropEntity(int id, PropEntity entity)
	{
		int index = propIds.BinarySearch(id);
		if(index >= 0)
		{
			// Passing null for an id that is already present removes the entry from both lists.
			if(entity == null)
			{
				props.RemoveAt(index);
				propIds.RemoveAt(index);
			}
			else
			{
				props[index] = entity;
			}
		}
		else
		{
			// ~index turns the negative search result into the insertion point. For example, with
			// ids [2, 5, 9], id 7 yields ~2, so it is inserted at position 2, giving [2, 5, 7, 9].
			props.Insert(~index, entity);
			propIds.Insert(~index, id);
		}
	}
	
	public HexEntity GetHexEntity(int id)
	{
		int index = hexIds.BinarySearch(id);
		if(index >= 0)
		{
			return hexes[index];
		}
		return null;
	}
	
	public void AddHexEntity(int id, HexEntity entity)
	{
		int index = hexIds.BinarySearch(id);
		if(index >= 0)
		{
			if(entity == null)
			{
				hexes.RemoveAt(index);
				hexIds.RemoveAt(index);
			}
			else
			{
				hexes[index] = entity;
			}
		}
		else
		{
			hexes.Insert(~index, entity);
			hexIds.Insert(~index, id);
		}
	}
	
	public LightEntity GetLightEntity(int id)
	{
		int index = lightIds.BinarySearch(id);
		if(index >= 0)
		{
			return lights[index];
		}
		return null;
	}
	
	public void AddLightEntity(int id, LightEntity entity)
	{
		int index = lightIds.BinarySearch(id);
		if(index >= 0)
		{
			if(entity == null)
			{
				lights.RemoveAt(index);
				lightIds.RemoveAt(index);
			}
			else
			{
				lights[index] = entity;
			}
		}
		else
		{
			lights.Insert(~index, entity);
			lightIds.Insert(~index, id);
		}
	}
	
	public LightProbeGroupEntity GetLightProbeGroupEntity(int id)
	{
		int index = probeGroupIds.BinarySearch(id);
		if(index >= 0)
		{
			return probeGroups[index];
		}
		return null;
	}
	
	public void AddLightProbeGroupEntity(int id, LightProbeGroupEntity entity)
	{
		int index = probeGroupIds.BinarySearch(id);
		if(index >= 0)
		{
			if(entity == null)
			{
				probeGroups.RemoveAt(index);
				probeGroupIds.RemoveAt(index);
			}
			else
			{
				probeGroups[index] = entity;
			}
		}
		else
		{
			probeGroups.Insert(~index, entity);
			probeGroupIds.Insert(~index, id);
		}
	}
	
	public void ClearHexEntities()
	{
		hexIds.Clear();
		hexes.Clear();
	}
	
	public void ClearPropEntities()
	{
		propIds.Clear();
		props.Clear();
	}
	
	public void ClearLightEntities()
	{
		lightIds.Clear();
		lights.Clear();
	}
	
	public void ClearLightProbeGroupEntities()
	{
		probeGroupIds.Clear();
		probeGroups.Clear();
	}
}
