using System;
using UnityEngine;

[Serializable]
public sealed class ForceSpecialAbilityReaction : GeneratorReaction
{
	/// <summary>
	/// Whether to enable the ability or not.
	/// </summary>
	public bool enable;
	
	/// <summary>
	/// Whether to lock targeting or not.
	/// </summary>
	public bool lockAbilityOn;
	
	/// <summary>
	/// The special ability number to target.
	/// </summary>
	public int specialNum;
	
	/// <summary>
	/// Hex to target for some special abilities, like Blink.
	/// </summary>
	public int targetHexID = -1;
	
	public static new ForceSpecialAbilityReaction Create()
	{
		return CreateInstance<ForceSpecialAbilityReaction>();
	}
	
	/// <summary>
	/// Adds a charge to the unit's ability, then either toggles and locks it or, when a target hex
	/// is given, fires it at the unit on that hex.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		var unitData = quest.unitData;
		var events = EventManager.Instance;
		
		var generator = quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (generator != null)
		{
			var unitID = generator.unitID;
			
			if (unitData.GetUnitByID(unitID) != null)
			{
				events.SendEvent(new IncrementSpecialAbilityChargeRequest(0, quest.id, unitID, specialNum));
				
				if(targetHexID == -1)
				{
					Unit ownerUnit = unitData.GetUnitByID(unitID);
					// Count >= specialNum admits specialNum equal to Count, so the index is taken
					// as it stands.
					if(ownerUnit.SpecialAbilities.Count >= specialNum)
					{
						bool isActive = ownerUnit.IsSpecialAbilityActive(specialNum);
						// Leaving early when the ability already has the wanted state keeps a
						// second trigger from toggling it back.
						if(isActive == enable)
						{
							//Ability is already set to the desired state, and fireing the event again will cause us to not want to.
							return;
						}
						// On enable, the ability is clicked before the lock is set; on disable,
						// the lock is set before the click. The two orders are kept opposite on
						// purpose.
						if(enable)
						{
							events.SendEvent(new ClickSpecialAbilityEvent(unitID, specialNum, enable));
							events.SendEvent(new LockSpecialAbilityEvent(unitID, specialNum, lockAbilityOn));
						}
						else
						{
							events.SendEvent(new LockSpecialAbilityEvent(unitID, specialNum, lockAbilityOn));
							events.SendEvent(new ClickSpecialAbilityEvent(unitID, specialNum, enable));
						}
					}
					else
					{
						Debug.LogWarning("Unit does not have special ability associated with index given!");
					}
				}
				else
				{
					events.SendEvent(new ClickSpecialAbilityEvent(unitID, specialNum, enable));
					// Fires at the unit on targetHexID, when one stands there.
					var targetUnit = unitData.FindUnitByHexID(targetHexID);
					if (targetUnit != null)
					{
						events.SendEvent(new SpecialAbilityRequest(0, quest.id, unitID, targetUnit.id, specialNum));
					}
					else
					{
						Debug.LogWarning("No unit stands on the target hex given!");
					}
				}
			}
		}
	}
}
