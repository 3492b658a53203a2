using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// We need to cache references to all of the level objects so that we can
/// instantiate them quickly for users once a level is submitted.  This object
/// acts as that cache.  Don't instantiate this yourself - just attach it to
/// the scene that you're exporting.
/// </summary>
public class TelneRenSceneCache : MonoBehaviour
{	
	public const string AssetPathPrefix = @"Assets/Resources/";
	public const string PrefabPostfix = ".prefab";
		
	/// <summary>
	/// objectKeys and objects are parallel serialized lists: key i names object i.
	/// </summary>
	[SerializeField]
	public List<string>   objectKeys = new List<string>();
	
	[SerializeField]
	public List<Object> objects = new List<Object>();

	private Dictionary<string, Object> levelObjectIndex;

	private static TelneRenSceneCache		instance;
	// Returns the current TelneRenSceneCache instance.
	public static TelneRenSceneCache Instance
	{
		get
		{
			if (instance == null)
			{
				// Falls back to a new, empty cache, so Get then loads every object through
				// Resources.
				instance = FindObjectOfType(typeof(TelneRenSceneCache)) as TelneRenSceneCache;
				if (instance == null)
				{
					Debug.LogWarning("Looking for a TelneRenSceneCache, but not finding one. Creating an empty one now.");
                    instance = new GameObject("TelneRenSceneCache", typeof(TelneRenSceneCache)).GetComponent<TelneRenSceneCache>();
				}
			}
			return instance;
		}
	}
	
	public Object Get(string objectId)
	{
		// The dictionary is built lazily from the serialized lists, since a Dictionary is not
		// serialized by Unity.
		if (levelObjectIndex == null)
			levelObjectIndex = ParseLevelObjectLists(objectKeys, objects);
		
		Object obj;
		if (!levelObjectIndex.TryGetValue(objectId, out obj))
		{
			Debug.LogWarning("Requested object is not in the scene cache: " + objectId);
			// A cache miss falls back to Resources.Load with the id as path; the loaded object is
			// not added to the cache.
			obj = Resources.Load(objectId);
		}
		return obj;
	}
	
	public void Add(string objectId, Object obj)
	{
		if (levelObjectIndex == null)
			levelObjectIndex = ParseLevelObjectLists(objectKeys, objects);
		if (levelObjectIndex.ContainsKey(objectId))
		{
			// Updating an existing key has to change the parallel list too, or the change is lost
			// when the lists are serialized.
			int i = objectKeys.FindIndex(key => { return objectId == key; });
			objects[i] = obj;
			levelObjectIndex[objectId] = obj;
		}
		else
		{
			objectKeys.Add(objectId);
			objects.Add(obj);
			levelObjectIndex.Add(objectId, obj);
		}
	}
	
	public void Clear()
	{
		objectKeys.Clear();
		objects.Clear();
		if (levelObjectIndex != null)
			levelObjectIndex.Clear();
	}
	
	private static Dictionary<string, Object> ParseLevelObjectLists(List<string> keys, List<Object> objects)
	{
		Dictionary<string, Object> ret = new Dictionary<string, Object>();
		for(int i = 0; i < keys.Count; i++)
		{
			// Throws on a duplicate key, and when objects has fewer entries than keys.
			ret.Add(keys[i], objects[i]);
		}
		return ret;
	}
}
