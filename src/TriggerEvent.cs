/// <summary>
/// Event payloads handed to generator conditions and reactions. The base carries the quest plus an
/// optional activator id, generator id and unit, with -1 marking an unset id. Each subclass fills
/// in only what its kind of event needs: the unit for hex enter, hex leave, spawn and destroy; the
/// animation or dialogue sequence name; or the activator and unit for a toggle.
/// </summary>
public abstract class TriggerEvent
{
	public int activatorID = -1;
	public Quest quest;
	public int generatorID = -1;
	public Unit unit;

	public TriggerEvent(Quest quest)
	{
		this.quest = quest;
	}
}


public sealed class LeaveHexTriggerEvent : TriggerEvent
{
	public LeaveHexTriggerEvent(Quest quest, Unit unit) : base(quest)
	{
		this.unit = unit;
	}
}

public sealed class EnterHexTriggerEvent : TriggerEvent
{
	public EnterHexTriggerEvent(Quest quest, Unit unit) : base(quest)
	{
		this.unit = unit;
	}
}

public sealed class TurnStartTriggerEvent : TriggerEvent
{
	public TurnStartTriggerEvent(Quest quest) : base(quest)
	{
	}
}


public sealed class SystemTriggerEvent : TriggerEvent
{
	public SystemTriggerEvent(Quest quest) : base(quest)
	{
	}
}


public sealed class LevelStartTriggerEvent : TriggerEvent
{
	public LevelStartTriggerEvent(Quest quest) : base(quest)
	{
	}
}

public sealed class UnitDestroyTriggerEvent : TriggerEvent
{

	public UnitDestroyTriggerEvent(Quest quest, Unit unit) : base(quest)
	{
		this.unit = unit;
	}
}


public sealed class UnitFinishAnimationTriggerEvent : TriggerEvent
{
	public string anim;

	public UnitFinishAnimationTriggerEvent(Quest quest, string anim) : base(quest)
	{
		this.anim = anim;
	}
}


public sealed class ToggleSwitchTriggerEvent : TriggerEvent
{
	/// <summary>
	/// The constructor leaves this false; ToggleSwitchCondition writes the switch's new state here
	/// before the event moves on.
	/// </summary>
	public bool state;

	public ToggleSwitchTriggerEvent(int activatorID, Unit unit, Quest quest) : base(quest)
	{
		this.activatorID = activatorID;
		this.unit = unit;
	}
}


public sealed class UnitSpawnTriggerEvent : TriggerEvent
{

	public UnitSpawnTriggerEvent(Quest quest, Unit unit) : base(quest)
	{
		this.unit = unit;
	}
}


public sealed class FinishDialogueTriggerEvent : TriggerEvent
{

	public string sequenceName;

	public FinishDialogueTriggerEvent(Quest quest, string sequenceName) : base(quest)
	{
		this.sequenceName = sequenceName;
	}
}
