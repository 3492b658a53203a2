using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Detects changes in state and fires off events in response.
/// </summary>
[Serializable]
[JsonIgnoreMember("hideFlags")]
public class GeneratorReaction : ScriptableObject
{
	/// <summary>
	/// All the different ways the reaction can be triggered based on connections.
	/// </summary>
	public enum Logic
	{
		// Will go off once every time any of the connections are set.
		Any,
		
		// Will go off if all of the connections are set at once.
		All,
		
		// Will only go off when a single connection it is set to while the others are unset (or all are basically exclusive, you can technically use more than one)
		Exclusive
	}
	
	/// <summary>
	/// Whether the reaction should automatically reset once activated. This should probably be true in most cases.
	/// </summary>
	public bool autoReset;
	
	/// <summary>
	/// The ID of the generator that defines this reaction. The generator should really wrap this object rather than the other way around.
	/// </summary>
	public int generatorID = -1;
	
	/// <summary>
	/// The logic by which this reaction is triggered.
	/// </summary>
	public Logic logic;
	
	/// <summary>
	/// All the connections tied to this reaction.
	/// </summary>
	public List<string> connections = new List<string>();
	
	/// <summary>
	/// All the connections that have responded in this reaction.
	/// </summary>
	private HashSet<string> generatedConnections = new HashSet<string>();
	
	/// <summary>
	/// Connections that have been muted.
	/// </summary>
	private HashSet<string> mutedConnections = new HashSet<string>();
	
	/// <summary>
	/// Returns true if the reaction is paused, otherwise false.
	/// </summary>
	[JsonIgnore]
	public bool Paused { get; private set; }

	/// <summary>
	/// Creates a new script instance.
	/// </summary>
	public static GeneratorReaction Create()
	{
		return CreateInstance<GeneratorReaction>();
	}
	
	/// <summary>
	/// Check if a particular connection is attached to the reaction.
	/// </summary>
	public bool ContainsConnection(string conn)
	{
		// A null conn returns false. Otherwise any "|toggle" suffix is dropped before the lookup.
		return conn != null && connections.Contains(conn.Split('|')[0]);
	}
	
	/// <summary>
	/// Clones a script.
	/// </summary>
	/// <returns>The cloned script.</returns>
	public virtual GeneratorReaction Clone()
	{
		var clone = (GeneratorReaction)Instantiate(this);
		clone.connections = new List<string>(connections);
		return clone;
	}
	
	/// <summary>
	/// The effects of the reaction.
	/// </summary>
	protected virtual void Trigger(TriggerEvent evt)
	{
		
	}
	
	/// <summary>
	/// Resets the reaction. Called after triggering when autoReset is set.
	/// </summary>
	protected virtual void Reset()
	{
		
	}
	
	public virtual void TriggerLevelStart(LevelStartTriggerEvent evt)
	{
		
	}
	
	public virtual void TriggerTurnStart(TurnStartTriggerEvent evt)
	{
		
	}
	
	/// <summary>
	/// Syncs the reaction with a connection.
	/// </summary>
	public void OnConnection(string conn, TriggerEvent evt)
	{
		var split = conn.Split('|');
		var rawName = split[0];
		var toggle = split.Length > 1 ? split[1] : null;
		
		var isOurs = mutedConnections.Contains(rawName);
		foreach (var item in connections)
		{
			if (item == rawName)
			{
				isOurs = true;
				break;
			}
		}
		
		if (isOurs)
		{
			switch (toggle)
			{
			case "on":
				Paused = false;
				break;
			case "off":
				Paused = true;
				break;
			case "mute":
				mutedConnections.Add(rawName);
				connections.Remove(rawName);
				generatedConnections.Remove(rawName);
				break;
			case "unmute":
				if(mutedConnections.Remove(rawName))
				{
					connections.Add(rawName);
				}
				break;
			}
			
			if (!Paused && !mutedConnections.Contains(rawName))
			{
				switch (logic)
				{
				case Logic.Any:
					// Without autoReset a connection fires Any only once, until it is removed.
					if (generatedConnections.Add(rawName))
					{
						Trigger(evt);
						if (autoReset)
						{
							generatedConnections.Remove(rawName);
							Reset();
						}
					}
					break;
				case Logic.All:
					// Fires when the last distinct connection arrives. Example: with 3
					// connections, the third unique name makes Count 3 and the reaction fires.
					if (generatedConnections.Add(rawName) && generatedConnections.Count == connections.Count)
					{
						Trigger(evt);
						if (autoReset)
						{
							generatedConnections.Clear();
							Reset();
						}
					}
					break;
				case Logic.Exclusive:
					// Fires only if this is the only connection recorded since the last reset.
					if (generatedConnections.Add(rawName) && generatedConnections.Count == 1)
					{
						Trigger(evt);
						if (autoReset)
						{
							generatedConnections.Remove(rawName);
							Reset();
						}
					}
					break;
				}
			}
		}
	}
}
