using UnityEngine;

[System.Serializable]
public sealed class AOEDamageReaction : GeneratorReaction
{
	public bool affectPlayerUnitsOnly;
	public int damage = 1;
	public int range = 1;
	public float diminishingReturn = 1.0f;

	public static AOEDamageReaction Create()
	{
		return ScriptableObject.CreateInstance<AOEDamageReaction>();
	}
	
	/// <summary>
	/// Deals damage around the generator's unit or hex, falling off with distance.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		Quest q = evt.quest;
		UnitData unitData = q.unitData;
		HexData hexData = q.hexData;
		GeneratorData generatorData = q.generatorData;
		PlayerData playerData = q.playerData;
		
		int aoeOriginHexId = -1, responsibleForDamageUnitId = -1;
		
		var sourceGenerator = generatorData.GetGeneratorByID(generatorID);
		if (sourceGenerator is UnitGenerator)
		{
			// For unit generators, the AOE originates on its unit's hex. Also, since the
			// unit is alive, it will be mainly responsible for the damage it deals.
			var sourceUnitID = ((UnitGenerator)sourceGenerator).unitID;
			var sourceUnit = unitData.GetUnitByID(sourceUnitID);
			
			// If the unit is dead, we can still do some intel gathering by knowing its hexID.
			if (sourceUnit == null && evt is UnitDestroyTriggerEvent)
			{
				sourceUnit = ((UnitDestroyTriggerEvent)evt).unit;
			}
			
			if (sourceUnit != null)
			{
				aoeOriginHexId = sourceUnit.hexID;
				responsibleForDamageUnitId = sourceUnit.id;
			}
		}
		else if (sourceGenerator is HexGenerator)
		{
			// For hex generators, the AOE originates at the hex. Since it is unit-less, we
			// can't assume who's responsible for the AOE damage.
			aoeOriginHexId = ((HexGenerator)sourceGenerator).hexID;
		}
		
		if (aoeOriginHexId >= 0)
		{
			var hexesInRange = hexData.GetHexesInHexagon(aoeOriginHexId, this.range);
			foreach (var hex in hexesInRange)
			{
				// The falloff is diminishingReturn raised to the distance; damage 10 with factor
				// 0.5 gives 10, 5 and 3 at distances 0, 1 and 2.
				var diminishingDamage = (int)System.Math.Round(System.Math.Pow(this.diminishingReturn, hexData.GetDistance(hex.id, aoeOriginHexId)) * damage);
				var affectedUnit = unitData.FindUnitByHexID(hex.id);
				if (affectedUnit != null && affectedUnit.Living)
				{
					if (!affectPlayerUnitsOnly || playerData.GetPlayerByID(affectedUnit.playerID).type == Player.Type.Human)
					{
						// Since (for aesthetic reasons) the AOE damage will happen _after_ the explosion, we might not have
						// a proper source for unit generators. However, if there is a free unit on the source's hex, we can assume
						// that it was (partly) responsible for the damage.
						var responsibleUnitOnOriginHex = unitData.FindUnitByHexID(aoeOriginHexId);
						if (responsibleUnitOnOriginHex != null && responsibleUnitOnOriginHex != affectedUnit)
						{
							responsibleForDamageUnitId = responsibleUnitOnOriginHex.id;
						}
						
						q.DamageUnit(affectedUnit, diminishingDamage, responsibleForDamageUnitId, true, true);
					}
				}
			}
		}
	}
}
