using System;

[Serializable]
public sealed class MoveToReaction : GeneratorReaction
{
	/// <summary>
	/// Whether the unit should move to the hex by teleporting or by walking a path.
	/// </summary>
	public bool teleport;
	
	/// <summary>
	/// The hex to move to.
	/// </summary>
	public int hexID = -1;
	
	public static new MoveToReaction Create()
	{
		return CreateInstance<MoveToReaction>();
	}
	
	/// <summary>
	/// Moves only if the generator's unit exists and the target hex is empty.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		var unitData = quest.unitData;
		var events = EventManager.Instance;
		
		// Get the unit to move
		var generator = quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (generator != null)
		{
			var unitID = generator.unitID;
			
			// And make sure there is no unit in the hex to move to already
			if (unitData.GetUnitByID(unitID) != null && unitData.FindUnitByHexID(hexID) == null)
			{
				if (teleport)
				{
					if (unitData.MoveUnit(unitID, hexID))
					{
						events.SendEvent(new UnitTeleportResponse(0, quest.id, unitID, hexID, false));
					}
				}
				else
				{
					var path = quest.FindPath(unitID, hexID, null, null);
					// A path of one entry means the unit is already there. The start hex is
					// removed before sending, so the response lists only the steps.
					if (path != null && path.Count > 1 && unitData.MoveUnit(unitID, hexID))
					{
						path.RemoveAt(0);
						events.SendEvent(new UnitMoveResponse(0, quest.id, unitID, hexID, path, null, null, false));
					}
				}
			}
		}
	}
}
