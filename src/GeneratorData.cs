/*
 * Holds every hex and unit generator of a level, gives them ids and routes trigger events through
 * them. AddGenerator assigns an id and may Connect the generator, which subscribes each reaction's
 * OnConnection to that reaction's connection strings in eventMap. RemoveGenerator may Disconnect
 * and then destroys the generator. Trigger runs the matching conditions, then calls the listener
 * stored under the part of the connection before the first '|', so a fired condition reaches the
 * subscribed reactions. Adds and removes are announced through EventManager.
 */
using System;
using System.Collections.Generic;

[Serializable]
public sealed class GeneratorData {
	public List<HexGenerator> hexGenerators;
	public List<UnitGenerator> unitGenerators;
	/// <summary>
	/// Maps a connection string to the combined delegate of every connected reaction listening on
	/// it; a key is dropped once its last listener is removed.
	/// </summary>
	private Dictionary<string, ConnectionListener> eventMap;

	/// <summary>
	/// Stays negative until the first NextUniqueID call seeds it from the largest existing id.
	/// </summary>
	private int nextUniqueID = DEFAULT_UNIQUE_ID;
	private const int DEFAULT_UNIQUE_ID = -1;

	public GeneratorData() {
		hexGenerators = new List<HexGenerator>();
		unitGenerators = new List<UnitGenerator>();
		eventMap = new Dictionary<string, ConnectionListener>();
	}

	public GeneratorData Clone() {
		var clone = new GeneratorData();
		foreach (var generator in hexGenerators) {
			clone.hexGenerators.Add((HexGenerator)generator.Clone());
		}
		foreach (var generator in unitGenerators) {
			clone.unitGenerators.Add((UnitGenerator)generator.Clone());
		}
		return clone;
	}

	/// <summary>
	/// Hex ids are row-major in the old width: x = hexID % initialWidth and y = hexID /
	/// initialWidth, then shifted by left and bottom. Example: width 4 and hexID 6 give x 2, y 1;
	/// with left 1, right 0 and bottom 1 the new width is 5, and the id becomes 2*5+3 = 13.
	/// Generators that fall outside are taken out of the list and returned, not destroyed. Unit
	/// generators are untouched, and a non-positive final size changes nothing.
	/// </summary>
	public List<Generator> Resize(int initialWidth, int initialHeight, int left, int top, int right, int bottom) {
		int finalWidth = initialWidth + left + right;
		int finalHeight = initialHeight + top + bottom;
		var removedGenerators = new List<Generator>();

		if (finalWidth > 0 && finalHeight > 0) {
			for (int i = hexGenerators.Count-1; i >= 0; i--) {
				var generator = hexGenerators[i];
				int hexID = generator.hexID;

				int x = hexID % initialWidth + left;
				int y = hexID / initialWidth + bottom;
				if (0 <= x && x < finalWidth && 0 <= y && y < finalHeight) { // still in range
					hexID = y * finalWidth + x;
					generator.hexID = hexID;
				} else { // remove
					hexGenerators.RemoveAt(i);
					removedGenerators.Add(generator);
				}
			}
		}

		return removedGenerators;
	}

	public void AddGenerator(Generator generator, bool connect=false) {
		generator.SetID(NextUniqueID());
		if (generator is HexGenerator) {
			hexGenerators.Add((HexGenerator)generator);
		} else {
			unitGenerators.Add((UnitGenerator)generator);
		}

		if (connect) {
			Connect(generator);
		}
		EventManager.Instance.SendEvent(new AddGeneratorEvent(generator));
	}

	public void RemoveGeneratorByID(int generatorID, bool disconnect=false) {
		var generator = GetGeneratorByID(generatorID);
		if (generator != null) {
			RemoveGenerator(generator, disconnect);
		}
	}

	public void RemoveGeneratorByHexID(int hexID, bool disconnect=false) {
		var generator = GetGeneratorByHexID(hexID);
		if (generator != null) {
			RemoveGenerator(generator, disconnect);
		}
	}

	public void RemoveGeneratorByUnitID(int unitID, bool disconnect=false) {
		var generator = GetGeneratorByUnitID(unitID);
		if (generator != null) {
			RemoveGenerator(generator, disconnect);
		}
	}

	/// <summary>
	/// Disconnect has to run before Destroy, because Destroy clears the reactions that Disconnect
	/// walks to unsubscribe.
	/// </summary>
	public void RemoveGenerator(Generator generator, bool disconnect=false) {
		if (generator == null) {
			return;
		}

		if (generator is HexGenerator) {
			hexGenerators.Remove((HexGenerator)generator);
		} else {
			unitGenerators.Remove((UnitGenerator)generator);
		}

		if (disconnect) {
			Disconnect(generator);
		}
		generator.Destroy();
		EventManager.Instance.SendEvent(new RemoveGeneratorEvent(generator.id));
	}

	public bool CanMoveGenerator(int hexID0, int hexID1) {
		return GetGeneratorByHexID(hexID0) != null && GetGeneratorByHexID(hexID1) == null;
	}

	/// <summary>
	/// Moves only when the target hex is free, the same test CanMoveGenerator makes; otherwise
	/// nothing happens.
	/// </summary>
	public void MoveGenerator(int hexID0, int hexID1) {
		var generator = GetGeneratorByHexID(hexID0);
		if (generator != null && GetGeneratorByHexID(hexID1) == null) {
			generator.hexID = hexID1;
		}
	}

	/// <summary>
	/// Searches hex generators before unit generators and returns the first id match, or null.
	/// </summary>
	public Generator GetGeneratorByID(int generatorID) {
		foreach (var generator in AllGenerators()) {
			if (generator.id == generatorID) {
				return generator;
			}
		}
		return null;
	}

	public HexGenerator GetGeneratorByHexID(int hexID) {
		foreach (var generator in hexGenerators) {
			if (generator.hexID == hexID) {
				return generator;
			}
		}
		return null;
	}

	public UnitGenerator GetGeneratorByUnitID(int unitID) {
		foreach (var generator in unitGenerators) {
			if (generator.unitID == unitID) {
				return generator;
			}
		}
		return null;
	}

	public void TriggerOnHex(int hexID, TriggerEvent evt, string conn=null) {
		var generator = GetGeneratorByHexID(hexID);
		if (generator != null) {
			Trigger(generator, evt, conn);
		}
	}

	public void TriggerOnUnit(int unitID, TriggerEvent evt, string conn=null) {
		var generator = GetGeneratorByUnitID(unitID);
		if (generator != null) {
			Trigger(generator, evt, conn);
		}
	}

	public void Trigger(Generator generator, TriggerEvent evt, string conn=null) {
		evt.generatorID = generator.id;

		// Loops over copies of the condition and connection lists, so a fired condition or
		// listener may change the originals without disturbing the loop.
		foreach (var condition in new List<GeneratorCondition>(generator.conditions)) {
			// The event's runtime type must equal EventType exactly; a subclass does not match.
			if (evt.GetType() == condition.EventType && condition.CanTrigger(evt)) {
				// With a connection given, only that one fires, and only if the condition lists
				// it; with none, every connection of the condition fires.
				if (conn != null) {
					if (condition.connections.Contains(conn)) {
						Trigger(condition, evt, conn);
					}
				} else {
					foreach (var connection in new List<string>(condition.connections)) {
						Trigger(condition, evt, connection);
					}
				}
			}
		}
	}

	private void Trigger(GeneratorCondition condition, TriggerEvent evt, string conn=null) {
		condition.Trigger(evt);
		// Only the text before the first '|' selects the listener, but the full connection string
		// is passed on to it; conn must be non-null here, and the public Trigger always passes
		// one.
		var baseConn = conn.Split('|')[0];
		ConnectionListener cb;
		if (eventMap.TryGetValue(baseConn, out cb) && cb != null) {
			cb(conn, evt);
		}
	}

	public void TriggerTurnStart(Quest quest) {
		var evt = new TurnStartTriggerEvent(quest);
		// Per generator, in hex-then-unit order, conditions fire first, then each reaction that is
		// not paused gets the turn-start call.
		foreach (var generator in AllGenerators()) {
			Trigger(generator, evt);
			foreach (var reaction in new List<GeneratorReaction>(generator.reactions)) {
				if (!reaction.Paused) {
					reaction.TriggerTurnStart(evt);
				}
			}
		}
	}

	public void TriggerLevelStart(Quest quest) {
		var evt = new LevelStartTriggerEvent(quest);
		foreach (var generator in AllGenerators()) {
			Trigger(generator, evt);
			foreach (var reaction in new List<GeneratorReaction>(generator.reactions)) {
				if (!reaction.Paused) {
					reaction.TriggerLevelStart(evt);
				}
			}
		}
	}

	public List<Generator> FindGeneratorsByConditionConnection(string conn) {
		var list = new List<Generator>();
		foreach (var generator in AllGenerators()) {
			if (generator.HasCondition(conn)) {
				list.Add(generator);
			}
		}
		return list;
	}

	/// <summary>
	/// Matches the exact runtime type, and the break adds each generator at most once.
	/// </summary>
	public List<Generator> FindGeneratorsByConditionType<T>() where T : GeneratorCondition {
		var list = new List<Generator>();
		foreach (var generator in AllGenerators()) {
			foreach (var condition in generator.conditions) {
				if (condition.GetType() == typeof(T)) {
					list.Add(generator);
					break;
				}
			}
		}
		return list;
	}

	public List<Generator> FindGeneratorsByReactionConnection(string conn) {
		var list = new List<Generator>();
		foreach (var generator in AllGenerators()) {
			if (generator.HasReaction(conn)) {
				list.Add(generator);
			}
		}
		return list;
	}

	public List<Generator> FindGeneratorByReactionType<T>() where T : GeneratorReaction {
		var list = new List<Generator>();
		foreach (var generator in AllGenerators()) {
			foreach (var reaction in generator.reactions) {
				if (reaction.GetType() == typeof(T)) {
					list.Add(generator);
					break;
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Returns a fresh list, so callers may add or remove generators while iterating over it.
	/// </summary>
	public IEnumerable<Generator> AllGenerators() {
		var generators = new List<Generator>(hexGenerators.Count + unitGenerators.Count);
		foreach (var generator in hexGenerators) {
			generators.Add(generator);
		}
		foreach (var generator in unitGenerators) {
			generators.Add(generator);
		}
		return generators;
	}

	public void Connect() {
		foreach (var generator in AllGenerators()) {
			Connect(generator);
		}
	}

	/// <summary>
	/// The reaction's OnConnection is added to the delegate for each of its connection strings;
	/// connecting the same generator twice subscribes it twice.
	/// </summary>
	public void Connect(Generator generator) {
		foreach (var reaction in generator.reactions) {
			foreach  (var conn in reaction.connections) {
				ConnectionListener cb;
				if (eventMap.TryGetValue(conn, out cb)) {
					cb += reaction.OnConnection;
					eventMap[conn] = cb;
				} else {
					eventMap[conn] = reaction.OnConnection;
				}
			}
		}
	}

	public void Disconnect() {
		foreach (var generator in AllGenerators()) {
			Disconnect(generator);
		}
	}

	public void Disconnect(Generator generator) {
		foreach (var reaction in generator.reactions) {
			foreach  (var conn in reaction.connections) {
				ConnectionListener cb;
				if (eventMap.TryGetValue(conn, out cb)) {
					cb -= reaction.OnConnection;
					if (cb == null) {
						eventMap.Remove(conn);
					} else {
						eventMap[conn] = cb;
					}
				}
			}
		}
	}

	/// <summary>
	/// On first use, starts from the largest existing id, or -1 when there are none, and increments
	/// from there: ids 3 and 7 in the lists yield 8, then 9. Later calls skip the scan.
	/// </summary>
	private int NextUniqueID() {
		if (nextUniqueID < 0) {	
			foreach (var generator in AllGenerators()) {
				nextUniqueID = Math.Max(generator.id, nextUniqueID);
			}
		}
		nextUniqueID += 1;
		return nextUniqueID;
	}
}
