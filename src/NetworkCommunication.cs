/*
 * Defines the message structs that game logic builds and passes on as events. Each is a plain
 * value type whose constructor copies its arguments into public fields, with no checks. Most start
 * with userID and questID to scope the message, followed by unit, hex or target IDs and a payload.
 * PatrolState, for example, builds UnitMoveResponse and BreakStealthResponse and hands them to
 * EventManager.Instance.SendEvent with 0 as userID. Some names pair up as Request and Response,
 * such as FinishTurn, DamageUnit, UnitMove and ExitMech, though not all pairs share a shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no fields, so every instance is identical and only the type itself carries meaning when
/// sent.
/// </summary>
public struct LoginRequest
{
}

/// <summary>
/// LoginRequest carries no user ID, so userID first appears here; LogoutRequest, StartGameRequest
/// and the later requests all take it as a constructor argument.
/// </summary>
public struct LoginResponse
{		
	public int userID;

	/// <summary>
	/// Because these are structs, default(LoginResponse) or a new array of them skips this
	/// constructor and leaves userID at 0; the same holds for every struct in this file.
	/// </summary>
	public LoginResponse(int userID)
	{
		this.userID = userID;
	}
}

public struct LogoutRequest
{
	public int userID;

	public LogoutRequest(int userID)
	{
		this.userID = userID;
	}
}

/// <summary>
/// Fields are public and mutable, but passing a struct copies it, so editing a received copy leaves
/// the sender's value unchanged; only reference fields such as lists or Unit objects are shared.
/// </summary>
public struct LogoutResponse
{
	public int userID;

    public LogoutResponse(int userID)
	{
		this.userID = userID;
	}
}

/// <summary>
/// mapName and scenarioName are stored exactly as passed, including null, since the constructor
/// checks nothing.
/// </summary>
public struct StartGameRequest
{
	public int userID;
	public GameMode mode;
	public string mapName;
	public string scenarioName;
	
	public StartGameRequest(int userID, GameMode mode, string mapName, string scenarioName)
	{
		this.userID = userID;
		this.mode = mode;
		this.mapName = mapName;
		this.scenarioName = scenarioName;
	}
}

/// <summary>
/// Carries only userID, unlike StartGameRequest, which also names a mode, a map and a scenario.
/// </summary>
public struct StartTestGameRequest
{
	public int userID;
	
	public StartTestGameRequest(int userID)
	{
		this.userID = userID;
	}
}

/// <summary>
/// Holds the Quest object itself; the messages after it refer to a quest only by questID.
/// </summary>
public struct StartQuestResponse
{
	public int userID;
	public Quest quest;
	
	public StartQuestResponse(int userID, Quest quest)
	{
		this.userID = userID;
		this.quest = quest;
	}
}

/// <summary>
/// FinishTurnRequest, FinishTurnResponse and StartTurnResponse share the same three IDs, so only
/// the type tells them apart.
/// </summary>
public struct FinishTurnRequest
{
	public int userID;
	public int questID;
	public int playerID;

	public FinishTurnRequest(int userID, int questID, int playerID)
	{
		this.userID = userID;
		this.questID = questID;
		this.playerID = playerID;
	}
}

public struct FinishTurnResponse
{
	public int userID;
	public int questID;
	public int playerID;
	
	public FinishTurnResponse(int userID, int questID, int playerID)
	{
		this.userID = userID;
		this.questID = questID;
		this.playerID = playerID;
	}
}

public struct StartTurnResponse
{
	public int userID;
	public int questID;
	public int playerID;
	
	public StartTurnResponse(int userID, int questID, int playerID)
	{
		this.userID = userID;
		this.questID = questID;
		this.playerID = playerID;
	}
}

/// <summary>
/// Names a unit without action points; FinishActionResponse adds actionPoints to the same three
/// IDs.
/// </summary>
public struct StartActionResponse
{
	public int userID;
	public int questID;
	public int unitID;
	
	public StartActionResponse(int userID, int questID, int unitID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
	}
}

public struct FinishActionResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int actionPoints;
	
	public FinishActionResponse(int userID, int questID, int unitID, int actionPoints)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.actionPoints = actionPoints;
	}
}

/// <summary>
/// Has the same four fields as FinishActionResponse, so a receiver tells the two apart only by
/// type.
/// </summary>
public struct UnitActionPointUpdateResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int actionPoints;
	
	public UnitActionPointUpdateResponse(int userID, int questID, int unitID, int actionPoints)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.actionPoints = actionPoints;
	}
}

/// <summary>
/// Names only the destination hex; UnitMoveResponse adds the path, animation and speed details.
/// </summary>
public struct UnitMoveRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	
	public UnitMoveRequest(int userID, int questID, int unitID, int hexID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

/// <summary>
/// PatrolState fills path with the hexes stepped onto after the start hex, ending at hexID.
/// Example: moving from hex A through B to C gives path [B, C] and hexID C.
/// </summary>
public struct UnitMoveResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	public string moveAnim;
	public bool displayOnly;
	public List<int> path;
	public List<float> speedScale;
	
	/// <summary>
	/// moveAnim and speedScale default to null and displayOnly to false; path has no default and
	/// must always be passed, though null still compiles.
	/// </summary>
	public UnitMoveResponse(int userID, int questID, int unitID, int hexID, List<int> path, string moveAnim = null, List<float> speedScale = null, bool displayOnly = false)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
		this.moveAnim = moveAnim;
		this.displayOnly = displayOnly;
		// speedScale and path keep the caller's list references, so later changes the caller makes
		// to those lists show through in this struct.
		this.speedScale = speedScale;
		this.path = path;
	}
}

/// <summary>
/// Carries only the destination hex, with no path; displayOnly defaults to false as in
/// UnitMoveResponse.
/// </summary>
public struct UnitTeleportResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	public bool displayOnly;
	
	public UnitTeleportResponse(int userID, int questID, int unitID, int hexID, bool displayOnly = false)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
		this.displayOnly = displayOnly;
	}
}

/// <summary>
/// Aims at a unit through targetID; HexAttackResponse aims at a hex through hexID instead.
/// </summary>
public struct UnitAttackRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public int targetID;
	
	public UnitAttackRequest(int userID, int questID, int unitID, int targetID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.targetID = targetID;
	}
}

public struct UnitAttackResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int targetID;
	public int health;
	public string attackName;
	
	/// <summary>
	/// attackName defaults to an empty string when omitted, whereas HexAttackResponse requires the
	/// caller to pass one.
	/// </summary>
	public UnitAttackResponse(int userID, int questID, int unitID, int targetID, int health, string attackName = "")
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.targetID = targetID;
		this.health = health;
		this.attackName = attackName;
	}
}

public struct HexAttackResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	public string attackName;
	
	public HexAttackResponse(int userID, int questID, int unitID, int hexID, string attackName)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
		this.attackName = attackName;
	}
}

/// <summary>
/// UnitTriggerRequest and UnitTriggerResponse carry the same unit and hex IDs.
/// </summary>
public struct UnitTriggerRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	
	public UnitTriggerRequest(int userID, int questID, int unitID, int hexID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

public struct UnitTriggerResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int hexID;
	
	public UnitTriggerResponse(int userID, int questID, int unitID, int hexID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hexID = hexID;
	}
}

/// <summary>
/// specialNum is the same index used by SpecialAbilityRequest and ToggleSpecialAbilityResponse.
/// </summary>
public struct IncrementSpecialAbilityChargeRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public int specialNum;
	
	public IncrementSpecialAbilityChargeRequest(int userID, int questID, int unitID, int specialNum)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.specialNum = specialNum;
	}
}

/// <summary>
/// Unlike most responses here it has no userID or questID; DialogResponse is the only other struct
/// in this file without them.
/// </summary>
public struct IncrementSpecialAbilityChargeResponse
{
	public int unitID;
	public int specialNum;
	public int charges;
	
	public IncrementSpecialAbilityChargeResponse(int unitID, int specialNum, int charges)
	{
		this.unitID = unitID;
		this.specialNum = specialNum;
		this.charges = charges;
	}
}

/// <summary>
/// Pairs a targetID with specialNum, combining the target of UnitAttackRequest with the index of
/// the charge messages.
/// </summary>
public struct SpecialAbilityRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public int targetID;
	public int specialNum;
	
	public SpecialAbilityRequest(int userID, int questID, int unitID, int targetID, int specialNum)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.targetID = targetID;
		this.specialNum = specialNum;
	}
}

/// <summary>
/// TraverseResponse and LineOfSightResponse each report one bool about a single hex and share the
/// same shape.
/// </summary>
public struct TraverseResponse
{
	public int userID;
	public int questID;
	public int hexID;
	public bool traversable;
	
	public TraverseResponse(int userID, int questID, int hexID, bool traversable)
	{
		this.userID = userID;
		this.questID = questID;
		this.hexID = hexID;
		this.traversable = traversable;
	}
}

public struct LineOfSightResponse
{
	public int userID;
	public int questID;
	public int hexID;
	public bool los;
	
	public LineOfSightResponse(int userID, int questID, int hexID, bool los)
	{
		this.userID = userID;
		this.questID = questID;
		this.hexID = hexID;
		this.los = los;
	}
}

/// <summary>
/// hexID and originHexID are separate hexes. waitFinish and onSpawn must be given, while
/// keepInvisible defaults to false. template holds the Unit passed in.
/// </summary>
public struct SpawnUnitResponse
{
	public int userID;
	public int questID;
	public int hexID;
	public int originHexID;
	public Unit template;
	public bool waitFinish;
	public bool onSpawn;
	public bool keepInvisible;
	
	public SpawnUnitResponse(int userID, int questID, int hexID, int originHexID, Unit template, bool waitFinish, bool onSpawn, bool keepInvisible = false)
	{
		this.userID = userID;
		this.questID = questID;
		this.hexID = hexID;
		this.originHexID = originHexID;
		this.template = template;
		this.waitFinish = waitFinish;
		this.onSpawn = onSpawn;
		this.keepInvisible = keepInvisible;
	}
}

/// <summary>
/// animations keeps the caller's list reference; waitFinish and loopLast are passed through
/// unchanged.
/// </summary>
public struct PlayAnimationResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public List<string> animations;
	public bool waitFinish;
	public bool loopLast;
	
	public PlayAnimationResponse(int userID, int questID, int unitID, List<string> animations, bool waitFinish, bool loopLast)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.animations = animations;
		this.waitFinish = waitFinish;
		this.loopLast = loopLast;
	}
}

/// <summary>
/// HexPlaySoundResponse and UnitPlaySoundResponse match except that one places the sound by hexID
/// and the other by unitID.
/// </summary>
public struct HexPlaySoundResponse
{
	public int userID;
	public int questID;
	public int hexID;
	public string soundName;
	public bool waitFinish;
	
	public HexPlaySoundResponse(int userID, int questID, int hexID, string soundName, bool waitFinish)
	{
		this.userID = userID;
		this.questID = questID;
		this.hexID = hexID;
		this.soundName = soundName;
		this.waitFinish = waitFinish;
	}
}

public struct UnitPlaySoundResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public string soundName;
	public bool waitFinish;
	
	public UnitPlaySoundResponse(int userID, int questID, int unitID, string soundName, bool waitFinish)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.soundName = soundName;
		this.waitFinish = waitFinish;
	}
}

/// <summary>
/// Carries a whole Unit rather than one changed property, so the receiver gets every field at once.
/// </summary>
public struct UnitPropertyUpdateResponse
{
	public int userID;
	public int questID;
	public Unit unit;
	
	public UnitPropertyUpdateResponse(int userID, int questID, Unit unit)
	{
		this.userID = userID;
		this.questID = questID;
		this.unit = unit;
	}
}

public struct MusicEventResponse
{
	public int userID;
	public int questID;
	public int musicEventID;
	
	public MusicEventResponse(int userID, int questID, int musicEventID)
	{
		this.userID = userID;
		this.questID = questID;
		this.musicEventID = musicEventID;
	}
}

/// <summary>
/// health is set directly here rather than as an amount healed.
/// </summary>
public struct HealUnitResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int health;
	
	public HealUnitResponse(int userID, int questID, int unitID, int health)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.health = health;
	}
}

/// <summary>
/// DamageUnitRequest and DamageUnitResponse have identical fields, naming both attacker and target
/// by ID.
/// </summary>
public struct DamageUnitRequest
{
	public int userID;
	public int questID;
	public int attackerID;
	public int targetID;
	public int damage;
	
	public DamageUnitRequest(int userID, int questID, int attackerID, int targetID, int damage)
	{
		this.userID = userID;
		this.questID = questID;
		this.attackerID = attackerID;
		this.targetID = targetID;
		this.damage = damage;
	}
}

public struct DamageUnitResponse
{
	public int userID;
	public int questID;
	public int attackerID;
	public int targetID;
	public int damage;
	
	public DamageUnitResponse(int userID, int questID, int attackerID, int targetID, int damage)
	{
		this.userID = userID;
		this.questID = questID;
		this.attackerID = attackerID;
		this.targetID = targetID;
		this.damage = damage;
	}
}

/// <summary>
/// Neither flag has a default, so every caller must decide about playDeathAnim and sendOnDeath.
/// </summary>
public struct DestroyUnitResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int attackerID;
	public bool playDeathAnim;
	public bool sendOnDeath;
	
	public DestroyUnitResponse(int userID, int questID, int unitID, int attackerID, bool playDeathAnim, bool sendOnDeath)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.attackerID = attackerID;
		this.playDeathAnim = playDeathAnim;
		this.sendOnDeath = sendOnDeath;
	}
}

public struct ChangeOwnerResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int ownerID;
	
	public ChangeOwnerResponse(int userID, int questID, int unitID, int ownerID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.ownerID = ownerID;
	}
}

/// <summary>
/// EnableResponse and DisableResponse share one shape keyed by generatorID; the type alone says
/// which to do.
/// </summary>
public struct EnableResponse
{
	public int userID;
	public int questID;
	public int generatorID;
	
	public EnableResponse(int userID, int questID, int generatorID)
	{
		this.userID = userID;
		this.questID = questID;
		this.generatorID = generatorID;
	}
}

public struct DisableResponse
{
	public int userID;
	public int questID;
	public int generatorID;
	
	public DisableResponse(int userID, int questID, int generatorID)
	{
		this.userID = userID;
		this.questID = questID;
		this.generatorID = generatorID;
	}
}

/// <summary>
/// Pairs a unit with the hibernate flag.
/// </summary>
public struct WakeupResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public bool hibernate;
	
	public WakeupResponse(int userID, int questID, int unitID, bool hibernate)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.hibernate = hibernate;
	}
}

public struct MedalResponse
{
	public int userID;
	public int questID;
	public int medalID;
	
	public MedalResponse(int userID, int questID, int medalID)
	{
		this.userID = userID;
		this.questID = questID;
		this.medalID = medalID;
	}
}

/// <summary>
/// Has no user, quest or unit scope; FinishDialogueRequest points back to a dialog through the same
/// sequenceName string.
/// </summary>
public struct DialogResponse
{
	public string sequenceName;
	public float waitTime;
	
	public DialogResponse(string sequenceName, float waitTime)
	{
		this.sequenceName = sequenceName;
		this.waitTime = waitTime;
	}
}

/// <summary>
/// QuestSuccessRequest and QuestSuccessResponse have the same two IDs; QuestFailedResponse has no
/// matching request.
/// </summary>
public struct QuestSuccessRequest
{
	public int userID;
	public int questID;
	
	public QuestSuccessRequest(int userID, int questID)
	{
		this.userID = userID;
		this.questID = questID;
	}
}

public struct QuestSuccessResponse
{
	public int userID;
	public int questID;
	
	public QuestSuccessResponse(int userID, int questID)
	{
		this.userID = userID;
		this.questID = questID;
	}
}

public struct QuestFailedResponse
{
	public int userID;
	public int questID;
	
	public QuestFailedResponse(int userID, int questID)
	{
		this.userID = userID;
		this.questID = questID;
	}
}

/// <summary>
/// targetIDs keeps the caller's list reference, so the list must not be reused while the message is
/// pending.
/// </summary>
public struct DoomSpinResponse
{
	public int userID;
	public int questID;
	public int attackerID;
	public List<int> targetIDs;

    public DoomSpinResponse(int userID, int questID, int attackerID, List<int> targetIDs)
	{
		this.userID = userID;
		this.questID = questID;
		this.attackerID = attackerID;
		this.targetIDs = targetIDs;
	}
}

/// <summary>
/// ToggleStunResponse, ToggleDefensiveStanceResponse, ToggleStealthResponse and ConfusedResponse
/// all share one shape: a unit plus one bool.
/// </summary>
public struct ToggleStunResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public bool stunned;
	
	public ToggleStunResponse(int userID, int questID, int unitID, bool stunned)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.stunned = stunned;
	}
}

public struct ToggleDefensiveStanceResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public bool enabled;
	
	public ToggleDefensiveStanceResponse(int userID, int questID, int unitID, bool enabled)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.enabled = enabled;
	}
}

public struct ToggleStealthResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public bool stealthed;
	
	public ToggleStealthResponse(int userID, int questID, int unitID, bool stealthed)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.stealthed = stealthed;
	}
}

/// <summary>
/// PatrolState sends this with unitID set to the patrolling unit and targetID set to the enemy
/// whose stealth it has just turned off.
/// </summary>
public struct BreakStealthResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int targetID;
	
	public BreakStealthResponse(int userID, int questID, int unitID, int targetID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.targetID = targetID;
	}
}

/// <summary>
/// Sends charges and enabled together, so a receiver can update both from one message.
/// </summary>
public struct ToggleSpecialAbilityResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int specialNum;
	public int charges;
	public bool enabled;
	
	public ToggleSpecialAbilityResponse(int userID, int questID, int unitID, int specialNum, int charges, bool enabled)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.specialNum = specialNum;
		this.charges = charges;
		this.enabled = enabled;
	}
}

/// <summary>
/// Picks the encounter by name string rather than by ID.
/// </summary>
public struct StartEncounterRequest
{
	public int userID;
	public int questID;
	public string encounterName;
	
	public StartEncounterRequest(int userID, int questID, string encounterName)
	{
		this.userID = userID;
		this.questID = questID;
		this.encounterName = encounterName;
	}
}

/// <summary>
/// msgValue is typed System.Object, so value types are boxed and the receiver must cast back to the
/// type the sender used; compName is a plain string.
/// </summary>
public struct SendMessageResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public string msgName;
	public System.Object msgValue;
	public bool waitFinish;
	public string compName;
	
	public SendMessageResponse(int userID, int questID, int unitID, string msgName, System.Object msgValue, bool waitFinish, string compName)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.msgName = msgName;
		this.msgValue = msgValue;
		this.waitFinish = waitFinish;
		this.compName = compName;	
	}
}

/// <summary>
/// CameraTargetResponse and CameraResumeResponse share startDelay and endDelay; only the target
/// response names a unit.
/// </summary>
public struct CameraTargetResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public float startDelay;
	public float endDelay;
	
	public CameraTargetResponse(int userID, int questID, int unitID, float startDelay, float endDelay)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.startDelay = startDelay;
		this.endDelay = endDelay;
	}
}

public struct CameraResumeResponse
{
	public int userID;
	public int questID;
	public float startDelay;
	public float endDelay;
	
	public CameraResumeResponse(int userID, int questID, float startDelay, float endDelay)
	{
		this.userID = userID;
		this.questID = questID;
		this.startDelay = startDelay;
		this.endDelay = endDelay;
	}
}

/// <summary>
/// Names a single animation by string, while PlayAnimationResponse sends a whole list.
/// </summary>
public struct FinishAnimationRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public string anim;
	
	public FinishAnimationRequest(int userID, int questID, int unitID, string anim)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.anim = anim;		
	}
}

public struct FinishDialogueRequest
{
	public int userID;
	public int questID;
	public string sequenceName;
	
	public FinishDialogueRequest(int userID, int questID, string sequenceName)
	{
		this.userID = userID;
		this.questID = questID;
		this.sequenceName = sequenceName;		
	}
}

/// <summary>
/// clouds keeps the caller's Dictionary reference, an int-to-int map sent under one CloudType.
/// </summary>
public struct CloudResponse
{
	public int userID;
	public int questID;
	public CloudType type;
    public Dictionary<int, int> clouds;
	
	public CloudResponse(int userID, int questID, CloudType type, Dictionary<int, int> clouds)
	{
		this.userID = userID;
		this.questID = questID;
		this.type = type;
		this.clouds = clouds;	
	}
}

/// <summary>
/// resourcePath is a string path, and fadeTime and showTime are floats passed through unchanged.
/// </summary>
public struct ShowInterstitialResponse
{
	public int userID;
	public int questID;
	public string resourcePath;
	public float fadeTime;
	public float showTime;
	public bool finishBeforeFading;
	
	public ShowInterstitialResponse(int userID, int questID, string resourcePath, float fadeTime, float showTime, bool finishBeforeFading)
	{
		this.userID = userID;
		this.questID = questID;
		this.resourcePath = resourcePath;
		this.fadeTime = fadeTime;
		this.showTime = showTime;
		this.finishBeforeFading = finishBeforeFading;
	}
}

public struct SelectUnitResponse
{
	public int userID;
	public int questID;
	public int unitID;
	
	public SelectUnitResponse(int userID, int questID, int unitID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
	}
}

/// <summary>
/// Links two units by ID; ExitMechResponse keeps only unitID, and ExitMechRequest adds isMechDead.
/// </summary>
public struct EnterMechResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public int mechUnitID;
	
	public EnterMechResponse(int userID, int questID, int unitID, int mechUnitID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.mechUnitID = mechUnitID;
	}
}

public struct ExitMechResponse
{
	public int userID;
	public int questID;
	public int unitID;
	
	public ExitMechResponse(int userID, int questID, int unitID)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
	}
}

public struct ExitMechRequest
{
	public int userID;
	public int questID;
	public int unitID;
	public bool isMechDead;
	
	public ExitMechRequest(int userID, int questID, int unitID, bool isMechDead)
	{
	    this.userID = userID;
	    this.questID = questID;
	    this.unitID = unitID;
	    this.isMechDead = isMechDead;
	}
}

public struct ShowHUDResponse
{
	public int userID;
	public int questID;
	
	public ShowHUDResponse(int userID, int questID)
	{
		this.userID = userID;
		this.questID = questID;
	}
}

/// <summary>
/// amount is a UnityEngine Vector3 rather than a single float, and the three timing floats are
/// passed through unchanged.
/// </summary>
public struct ScreenShakeResponse
{
	public int userID;
	public int questID;
	public Vector3 amount;
	public float duration;
	public float startDelay;
	public float endDelay;
	public bool waitFinish;
	
	public ScreenShakeResponse(int userID, int questID, Vector3 amount, float duration, float startDelay, float endDelay, bool waitFinish)
	{
		this.userID = userID;
		this.questID = questID;
		this.amount = amount;
		this.duration = duration;
		this.startDelay = startDelay;
		this.endDelay = endDelay;
		this.waitFinish = waitFinish;
	}
}

/// <summary>
/// Pairs a hex with an active flag, the hex-based match for the unit toggle messages.
/// </summary>
public struct ToggleInteractiveHexResponse
{
	public int userID;
	public int questID;
	public int hexID;
	public bool active;
	
	public ToggleInteractiveHexResponse(int userID, int questID, int hexID, bool active)
	{
		this.userID = userID;
		this.questID = questID;
		this.hexID = hexID;
		this.active = active;
	}
}

public struct ConfusedResponse
{
	public int userID;
	public int questID;
	public int unitID;
	public bool confused;
	
	public ConfusedResponse(int userID, int questID, int unitID, bool confused)
	{
		this.userID = userID;
		this.questID = questID;
		this.unitID = unitID;
		this.confused = confused;
	}
}
