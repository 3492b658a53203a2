/*
 * Smoke cloud: covered hexes lose line of sight, and an awake, living AI unit that can act there
 * is made confused while its hex is reported untraversable; removal restores line of sight and
 * traversal and clears confusion.
 */
using System;

[Serializable]
public sealed class SmokeCloudReaction : CloudReaction
{
	public static new SmokeCloudReaction Create()
	{
		return CreateInstance<SmokeCloudReaction>();
	}
	
	void OnEnable()
	{
		type = CloudType.Smoke;
	}
	
	protected override void AddCloud(Hex hex, Quest quest)
	{
		hex.los = false;
		var events = EventManager.Instance;
		events.SendEvent(new LineOfSightResponse(0, quest.id, hex.id, false));
		
		var unit = quest.unitData.FindUnitByHexID(hex.id);
		if (unit != null && !unit.hibernate && unit.Living && unit.CanAct && quest.playerData.GetPlayerByID(unit.playerID).type == Player.Type.AI)
		{
			events.SendEvent(new LineOfSightResponse(0, quest.id, hex.id, false));
			events.SendEvent(new TraverseResponse(0, quest.id, hex.id, false));
			events.SendEvent(new ConfusedResponse(0, quest.id, unit.id, true));
		}
	}

	protected override void RemoveCloud(Hex hex, Quest quest)
	{
		hex.los = true;
		var events = EventManager.Instance;
		events.SendEvent(new TraverseResponse(0, quest.id, hex.id, true));
		events.SendEvent(new LineOfSightResponse(0, quest.id, hex.id, true));
		
		var unit = quest.unitData.FindUnitByHexID(hex.id);
		// Confusion is cleared for any unit on the hex, whether or not this cloud confused it.
		if (unit != null)
		{
			events.SendEvent(new ConfusedResponse(0, quest.id, unit.id, false));
		}
	}
}
