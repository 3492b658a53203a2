/*
 * Plain value structs, each bundling the ids, names, flags and delays for one game occurrence, and
 * each built through a constructor that fills every field. They hold no behavior and have the same
 * shape as the events Scenario passes to EventManager.Instance.SendEvent: a sender builds one, and
 * whatever receives it reads the fields. Because they are structs, passing one copies its fields.
 * Their List, Dictionary, object and Unit fields are references, though, so the sender and the
 * receiver share those objects.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// default(UnitPlayAnimationEvent) leaves unitID at 0 rather than the -1 that Unit uses for an
/// unassigned id, and leaves animations null. Only the constructor sets them.
/// </summary>
public struct UnitPlayAnimationEvent
{
	public int unitID;
	/// <summary>
	/// The list is stored rather than copied, so changing it after the event is built changes what
	/// the receiver sees.
	/// </summary>
	public List<string> animations;
	public bool waitFinish;
	public bool loopLast;
	
	public UnitPlayAnimationEvent(int unitID, List<string> animations	, bool waitFinish, bool loopLast)
	{
		this.unitID = unitID;
		this.animations = animations;
		this.waitFinish = waitFinish;
		this.loopLast = loopLast;
	}
}

public struct HealUnitEvent
{
	public int unitID;
	
	public HealUnitEvent(int unitID)
	{
		this.unitID = unitID;
	}
}

public struct DamageUnitEvent
{
	public int attackerID;
	public int targetID;
	
	public DamageUnitEvent(int attackerID, int targetID)
	{
		this.attackerID = attackerID;
		this.targetID = targetID;
	}
}

/// <summary>
/// Targets a hex by hexID instead of a unit; otherwise it has the same fields as
/// UnitPlaySoundEvent.
/// </summary>
public struct HexPlaySoundEvent
{
	public int hexID;
	public string soundName;
	public bool waitFinish;
	
	public HexPlaySoundEvent(int hexID, string soundName, bool waitFinish)
	{
		this.hexID = hexID;
		this.soundName = soundName;
		this.waitFinish = waitFinish;
	}
}

public struct UnitPlaySoundEvent
{
	public int unitID;
	public string soundName;
	public bool waitFinish;
	
	public UnitPlaySoundEvent(int unitID, string soundName, bool waitFinish)
	{
		this.unitID = unitID;
		this.soundName = soundName;
		this.waitFinish = waitFinish;
	}
}

public struct MusicEventEvent
{
	public int musicEventID;
	
	public MusicEventEvent(int musicEventID)
	{
		this.musicEventID = musicEventID;
	}
}


/// <summary>
/// playDeathAnim and sendOnDeath are set separately, so all four combinations of the two flags can
/// be built.
/// </summary>
public struct UnitDestroyEvent
{
	public int unitID;
	public int attackerID;
	public bool playDeathAnim;
	public bool sendOnDeath;
	
	public UnitDestroyEvent(int unitID, int attackerID, bool playDeathAnim, bool sendOnDeath)
	{
		this.unitID = unitID;
		this.attackerID = attackerID;
		this.playDeathAnim = playDeathAnim;
		this.sendOnDeath = sendOnDeath;
	}
}

public struct ToggleStunEvent
{
	public int unitID;
	public bool stunned;
	
	public ToggleStunEvent(int unitID, bool stunned)
	{
		this.unitID = unitID;
		this.stunned = stunned;
	}
}

public struct ClickMechExitFromGUI
{
	public int unitID;
	
	public ClickMechExitFromGUI(int unitID)
	{
		this.unitID = unitID;
	}
}

public struct ClickUnitFromGUIEvent
{
	public int unitID;
	
	public ClickUnitFromGUIEvent(int unitID)
	{
		this.unitID = unitID;
	}
}

public struct ClickSpecialAbilityEvent
{
	public int unitID;
	public int specialNum;
	public bool enable;
	
	public ClickSpecialAbilityEvent(int unitID, int specialNum, bool enable)
	{
		this.unitID = unitID;
		this.specialNum = specialNum;
		this.enable = enable;
	}
}

public struct ToggleSpecialAbilityEvent
{
	public int unitID;
	public int specialNum;
	public bool enabled;

	public ToggleSpecialAbilityEvent(int unitID, int specialNum, bool enabled)
	{
		this.unitID = unitID;
		this.specialNum = specialNum;
		this.enabled = enabled;
	}
}

public struct DoomSpinEvent
{
	public int attackerID;
	/// <summary>
	/// Holds the caller's list itself. A default-built struct has it null, so readers can meet null
	/// as well as an empty list.
	/// </summary>
	public List<int> targetIDs;
	
	public DoomSpinEvent(int attackerID, List<int> targetIDs)
	{
		this.attackerID = attackerID;
		this.targetIDs = targetIDs;
	}
}

public struct ToggleDefensiveStanceEvent
{
	public int unitID;
	
	public ToggleDefensiveStanceEvent(int unitID)
	{
		this.unitID = unitID;
	}
}

public struct ToggleStealthEvent
{
	public int unitID;
	
	public ToggleStealthEvent(int unitID)
	{
		this.unitID = unitID;
	}
}

public struct BreakStealthEvent
{
	public int unitID;
	public int targetID;
	
	public BreakStealthEvent(int unitID, int targetID)
	{
		this.unitID = unitID;
		this.targetID = targetID;
	}
}

public struct ShowMedalEvent
{
	public int medalID;

	public ShowMedalEvent(int medalID)
	{
		this.medalID = medalID;
	}
}

public struct SendMessageEvent
{
	public int unitID;
	public string msgName;
	/// <summary>
	/// A value-type argument such as an int is boxed when stored here, so a receiver must unbox it
	/// as the exact type it was sent as.
	/// </summary>
	public object msgValue;
	public bool waitFinish;
	public string compName;
	
	public SendMessageEvent(int unitID, string msgName, object msgValue, bool waitFinish, string compName)
	{
		this.unitID = unitID;
		this.msgName = msgName;
		this.msgValue = msgValue;
		this.waitFinish = waitFinish;
		this.compName = compName;
	}
}

public struct CameraTargetEvent
{
	public int unitID;
	public float startDelay;
	public float endDelay;
	
	public CameraTargetEvent(int unitID, float startDelay, float endDelay)
	{
		this.unitID = unitID;
		this.startDelay = startDelay;
		this.endDelay = endDelay;
	}
}

/// <summary>
/// Unlike CameraTargetEvent, this carries no unitID, only the two delays.
/// </summary>
public struct CameraResumeEvent
{
	public float startDelay;
	public float endDelay;
	
	public CameraResumeEvent(float startDelay, float endDelay)
	{
		this.startDelay = startDelay;
		this.endDelay = endDelay;
	}
}

public struct LockSpecialAbilityEvent
{
	public int unitID;
	public int specialNum;
	public bool locked;
	
	public LockSpecialAbilityEvent(int unitID, int specialNum, bool locked)
	{
		this.unitID = unitID;
		this.specialNum = specialNum;
		this.locked = locked;
	}
}

public struct FinishAnimationEvent
{
	public int unitID;
	public string anim;
	
	public FinishAnimationEvent(int unitID, string anim)
	{
		this.unitID = unitID;
		this.anim = anim;
	}
}


public struct FinishDialogueEvent
{
	public string sequenceName;
	
	public FinishDialogueEvent(string sequenceName)
	{
		this.sequenceName = sequenceName;
	}
}

/// <summary>
/// The dictionary is kept by reference, so the sender and every reader of the event see the same
/// entries.
/// </summary>
public struct CloudEvent
{
	public CloudType type;
	public Dictionary<int, int> clouds;
	
	public CloudEvent(CloudType type, Dictionary<int, int> clouds)
	{
		this.type = type;
		this.clouds = clouds;
	}
}


public struct ScreenShakeEvent
{
	public Vector3 amount;
	public float duration;
	public float startDelay;
	public float endDelay;
	public bool waitFinish;
	
	/// <summary>
	/// Only amount and duration are required. new ScreenShakeEvent(amount, 0.5f) gets startDelay 0,
	/// endDelay 0 and waitFinish false.
	/// </summary>
	public ScreenShakeEvent(Vector3 amount, float duration, float startDelay = 0, float endDelay = 0, bool waitFinish = false)
	{
		this.amount = amount;
		this.duration = duration;
		this.startDelay = startDelay;
		this.endDelay = endDelay;
		this.waitFinish = waitFinish;
	}
}


public struct ShowInterstitialEvent
{
	public string resourcePath;
	public float showTime;
	public bool finishBeforeFading;
	
	public ShowInterstitialEvent(string resourcePath, float showTime, bool finishBeforeFading)
	{
		this.resourcePath = resourcePath;
		this.showTime = showTime;
		this.finishBeforeFading = finishBeforeFading;
	}
}

public struct UnitEnterMechEvent
{
	public int unitID;
	/// <summary>
	/// Carries the mech as a Unit object, not an id, so receivers get that same instance, and any
	/// changes they make show on that Unit.
	/// </summary>
	public Unit mech;
	
	public UnitEnterMechEvent(int unitID, Unit mech)
	{
		this.unitID = unitID;
		this.mech = mech;
	}
}

public struct UnitExitMechEvent
{
	public int unitID;
	
	public UnitExitMechEvent(int unitID)
	{
		this.unitID = unitID;
	}
}
public struct ToggleInteractiveHexEvent
{
	public int hexID;
	public bool active;
	
	public ToggleInteractiveHexEvent(int hexID, bool active)
	{
		this.hexID = hexID;
		this.active = active;
	}
}

public struct ConfusedEvent
{
	public int unitID;
	public bool confused;
	
	public ConfusedEvent(int unitID, bool confused)
	{
		this.unitID = unitID;
		this.confused = confused;
	}
}

/// <summary>
/// ShowExperienceEvent and RewardXPResponse below each carry one xp int and nothing else, so no
/// unit or player id travels with the amount.
/// </summary>
public struct ShowExperienceEvent {
	public int xp;
	public ShowExperienceEvent(int xp) {
		this.xp = xp;
	}
}

public struct RewardXPResponse {
	public int xp;
	public RewardXPResponse(int xp) {
		this.xp = xp;
	}
}
