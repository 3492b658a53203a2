/*
 * Declares value-type event payloads that carry quest, unit, player and hex identifiers, along
 * with a few flags, names and lists. Each constructor only copies its arguments into public
 * fields. The structs with no fields carry no data, so a receiver learns everything from the
 * event's type alone.
 */
using System;
using System.Collections.Generic;

using Array = System.Array;

/// <summary>
/// Quest is a class, so copying this struct copies only the reference, and every receiver of one
/// event shares the same Quest object.
/// </summary>
public struct CreateQuestEvent
{
	public Quest quest;

	public CreateQuestEvent(Quest quest) {
		this.quest = quest;
	}
}

public struct DestroyQuestEvent {
}

/// <summary>
/// Quest end and HUD display, as the client sees them.
/// </summary>
public struct QuestSuccessEvent {
}

public struct QuestFailedEvent {
}

public struct ShowHUDEvent {
}

/// <summary>
/// Each Block is matched by one Unblock: engine updates pause, or the action queue holds, while
/// any block is open.
/// </summary>
public struct BlockEngineUpdateEvent {
}

public struct UnblockEngineUpdateEvent {
}

public struct BlockActionFinishEvent {
}

public struct UnblockActionFinishEvent {
}

/// <summary>
/// This event and ActionFinishEvent have the same shape, a single unitID, so a start and its
/// matching finish can be paired by comparing that id.
/// </summary>
public struct ActionStartEvent {
	public int unitID;

	public ActionStartEvent(int unitID) {
		this.unitID = unitID;
	}
}

public struct ActionFinishEvent {
	public int unitID;

	public ActionFinishEvent(int unitID) {
		this.unitID = unitID;
	}
}

/// <summary>
/// Both values are stored exactly as given. Nothing checks the name for null or the wait time for a
/// negative value.
/// </summary>
public struct DialogEvent {
	public string sequenceName;
	public float waitTime;

	public DialogEvent(string sequenceName, float waitTime) {
		this.sequenceName = sequenceName;
		this.waitTime = waitTime;
	}
}

public struct StartTurnEvent {
	public int playerID;

	public StartTurnEvent(int playerID) {
		this.playerID = playerID;
	}
}

public struct FinishTurnEvent {
	public int playerID;

	public FinishTurnEvent(int playerID) {
		this.playerID = playerID;
	}
}

public struct UnitHealthUpdateEvent {
	public int unitID;
	public int health;

	public UnitHealthUpdateEvent(int unitID, int health) {
		this.unitID = unitID;
		this.health = health;
	}
}

public struct UnitActionPointUpdateEvent {
	public int unitID;
	public int actionPoints;

	public UnitActionPointUpdateEvent(int unitID, int actionPoints) {
		this.unitID = unitID;
		this.actionPoints = actionPoints;
	}
}

public struct SelectUnitEvent {
	public int unitID;

	public SelectUnitEvent(int unitID) {
		this.unitID = unitID;
	}
}

public struct MoveCameraOnUnitEvent {
	public int unitID;

	public MoveCameraOnUnitEvent(int unitID) {
		this.unitID = unitID;
	}
}

public struct MouseInputEvent {
	public int hexID;

	public MouseInputEvent(int hexID) {
		this.hexID = hexID;
	}
}

/// <summary>
/// questID is the last parameter and is optional; it defaults to -1, the same "none" value Quest
/// uses for unit and hex ids. The unit field holds a reference to the Unit object, not a copy.
/// </summary>
public struct UnitSpawnEvent {
	public int questID;
	public Unit unit;
	public int originHexID;
	public bool waitFinish;
	public bool onSpawn;
	public bool keepInvisible;

	public UnitSpawnEvent(Unit unit, int originHexID, bool waitFinish, bool onSpawn, bool keepInvisible, int questID = -1)
	{
		this.unit = unit;
		this.originHexID = originHexID;
		this.waitFinish = waitFinish;
		this.onSpawn = onSpawn;
		this.keepInvisible = keepInvisible;
		this.questID = questID;
	}
}

public struct UnitWakeupEvent {
	public int unitID;

	public UnitWakeupEvent(int unitID) {
		this.unitID = unitID;
	}
}

public struct UnitChangeOwnerEvent {
	public int unitID;

	public UnitChangeOwnerEvent(int unitID) {
		this.unitID = unitID;
	}
}

/// <summary>
/// The constructor takes path before moveAnim, which is not the order of the fields. Both lists are
/// stored by reference, so if the sender changes a list after sending, receivers see the change.
/// </summary>
public struct UnitMoveEvent {
	public int unitID;
	public string moveAnim;
	public List<int> path;
	public List<float> speedScale;

	public UnitMoveEvent(int unitID, List<int> path, string moveAnim, List<float> speedScale)
	{
		this.unitID = unitID;
		this.path = path;
		this.moveAnim = moveAnim;
		this.speedScale = speedScale;
	}
}

public struct UnitTeleportEvent {
	public int unitID;
	public int hexID;

	public UnitTeleportEvent(int unitID, int hexID)
	{
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

public struct UnitTriggerEvent {
	public int unitID;
	public int hexID;

	public UnitTriggerEvent(int unitID, int hexID) {
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

/// <summary>
/// targetDies lets a receiver know the outcome of the attack from this one event, without a
/// separate health update.
/// </summary>
public struct UnitAttackEvent {
	public int unitID;
	public int targetID;
	public bool targetDies;
	public string attackName;

	public UnitAttackEvent(int unitID, int targetID, bool targetDies, string attackName) {
		this.unitID = unitID;
		this.targetID = targetID;
		this.targetDies = targetDies;
		this.attackName = attackName;
	}
}

/// <summary>
/// Has the same unit and attack name as UnitAttackEvent, but it aims at a hex id and has no
/// targetDies flag, because a hex has no health.
/// </summary>
public struct HexAttackEvent {
	public int unitID;
	public int hexID;
	public string attackName;

	public HexAttackEvent(int unitID, int hexID, string attackName) {
		this.unitID = unitID;
		this.hexID = hexID;
		this.attackName = attackName;
	}
}
