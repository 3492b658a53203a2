using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Detects events and triggers to sync state changes.
/// </summary>
[Serializable]
[JsonIgnoreMember("hideFlags")]
public class GeneratorCondition : ScriptableObject
{
	/// <summary>
	/// Whether the condition should automatically reset once activated. This should probably be true in most cases.
	/// </summary>
	public bool autoReset;
	
	/// <summary>
	/// The ID of the generator that defines this condition. The generator should really wrap this object rather than the other way around.
	/// </summary>
	public int generatorID = -1;
	
	/// <summary>
	/// Enable hover sound and tint for this condition
	/// </summary>
	public bool showInteractiveEffect = true;
	
	/// <summary>
	/// Whether the condition is enabled or not. Disabled conditions cannot be activated.
	/// </summary>
	public bool enabled = true;
	
	/// <summary>
	/// Prefab-name substrings; an empty list matches every unit. Assign through UnitFilter to drop
	/// blank entries.
	/// </summary>
	public List<string> unitFilter = new List<string>();
	
	/// <summary>
	/// All the connections on the condition.
	/// </summary>
	public List<string> connections = new List<string>();

	[JsonIgnore]
	public List<string> UnitFilter
	{
		get { return unitFilter; }
		
		set { unitFilter = Clean(value); }
	}

	public static GeneratorCondition Create()
	{
		return CreateInstance<GeneratorCondition>();
	}
	
	/// <summary>
	/// Check if the condition has been triggered, meaning it will not do anything in reaction to events.
	/// </summary>
	[JsonIgnore]
	public bool Triggered { get; private set; }

	[JsonIgnore]
	public bool Active
	{
		// A condition can fire only while it is enabled and not already triggered.
		get { return enabled && !Triggered; }
	}

	[JsonIgnore]
	public virtual bool Passive
	{
		get { return true; }
	}

	/// <summary>
	/// The TriggerEvent type that this condition listens for.
	/// </summary>
	[JsonIgnore]
	public virtual Type EventType
	{
		get { return typeof(TriggerEvent); }
	}
	
	/// <summary>
	/// Entries may carry a "|toggle" suffix; only the part before '|' is compared.
	/// </summary>
	public bool ContainsConnection(string conn)
	{
		foreach(var item in connections)
		{
			if(!string.IsNullOrEmpty(item) && item.Split('|')[0] == conn)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Connections get a fresh list so edits to the clone do not change the original.
	/// </summary>
	public virtual GeneratorCondition Clone()
	{
		var clone = (GeneratorCondition)Instantiate(this);
		clone.connections = new List<string>(connections);
		return clone;
	}

	/// <summary>
	/// Resets the condition. Called after triggering when autoReset is set.
	/// </summary>
	protected virtual void Reset()
	{
		Triggered = false;
	}

	/// <summary>
	/// Fires the condition, allowing the reaction to happen. This will be automatically reset if autoReset is true.
	/// </summary>
	public virtual void Trigger(TriggerEvent evt)
	{
		if (evt.unit != null && !MatchesFilter(evt.unit.PrefabName))
		{
			return;
		}
		
		Triggered = true;
		if (autoReset)
		{
			Reset();
		}
	}
	
	/// <summary>
	/// Check to see if the given event matches/satisfies the condition.
	/// </summary>
	public virtual bool CanTrigger(TriggerEvent evt)
	{
		if (evt.unit != null && !MatchesFilter(evt.unit.PrefabName))
		{
			return false;
		}
		
		return Active;
	}

	private bool MatchesFilter(string name)
	{
		if (UnitFilter.Count == 0)
		{
			return true;
		}

		foreach (var filter in unitFilter)
		{
			// A single-space entry is ignored. An empty string entry would match every name, which
			// is why Clean removes it.
			if (filter != " " && name.Contains(filter))
			{
				return true;
			}
		}
		
		return false;
	}
	
	private List<string> Clean(List<string> input)
	{
		var result = new List<string>();
		foreach (string item in input)
		{
			if (item != string.Empty && item != " ")
			{
				result.Add(item);
			}
		}
		return result;
	}
}
