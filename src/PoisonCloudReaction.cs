/*
 * Poison cloud: on each covered hex's generator it adds an enter-hex condition and a zero-range
 * area damage reaction that share the cloud's system connection name, and it removes them when the
 * cloud fades. The generator is disconnected while its parts change and reconnected afterwards,
 * and a generator left with nothing is removed.
 */
using System;

[Serializable]
public sealed class PoisonCloudReaction : CloudReaction
{
	/// <summary>
	/// The damage to deal units in the hex.
	/// </summary>
	public int baseDamage = 1;
	
	/// <summary>
	/// Player units only get affected
	/// </summary>
	public bool affectPlayerUnitsOnly;
	
	public static new PoisonCloudReaction Create()
	{
		return CreateInstance<PoisonCloudReaction>();
	}
	
	/// <summary>
	/// Unity calls OnEnable when the instance is created or loaded, so the cloud type, and with it
	/// the connection name, is set before any trigger.
	/// </summary>
	void OnEnable()
	{
		type = CloudType.Poison;
	}
	
	protected override void AddCloud(Hex hex, Quest quest)
	{
		var genData = quest.generatorData;
		
		// Get or create the (presumably) system generator and disconnect it.
		var systemHexGen = genData.GetGeneratorByHexID(hex.id);
		if (systemHexGen == null)
		{
			systemHexGen = new HexGenerator();
			systemHexGen.hexID = hex.id;
			genData.AddGenerator(systemHexGen, false);
		}
		genData.Disconnect(systemHexGen);
		
		// Set up a special system response for this hex.
		var conn = ConnectionName(hex.id);
		// Existing parts are reused, so a hex covered again keeps one condition and one reaction
		// rather than duplicates.
		var response = systemHexGen.GetReaction(conn) as AOEDamageReaction;
		if (response == null)
		{
			response = AOEDamageReaction.Create();
			response.autoReset = true;
			response.range = 0;
			response.affectPlayerUnitsOnly = affectPlayerUnitsOnly;
			response.connections.Add(conn);
			systemHexGen.AddReaction(response);
		}
		
		var condition = systemHexGen.GetCondition(conn) as EnterHexCondition;
		if (condition == null)
		{
			condition = EnterHexCondition.Create();
			condition.autoReset = true;
			condition.connections.Add(conn);
			systemHexGen.AddCondition(condition);
		}
		response.damage = PoisonDamage(hex.id);
		
		// Reconnect generator to main system.
		genData.Connect(systemHexGen);
	}
	
	protected override void RemoveCloud(Hex hex, Quest quest)
	{
		var genData = quest.generatorData;
		var systemHexGen = genData.GetGeneratorByHexID(hex.id);
		if (systemHexGen != null)
		{
			genData.Disconnect(systemHexGen);
			var conn = ConnectionName(hex.id);
			systemHexGen.RemoveCondition(conn);
			systemHexGen.RemoveReaction(conn);
			
			if (systemHexGen.ConditionCount + systemHexGen.ReactionCount == 0)
			{
				genData.RemoveGenerator(systemHexGen, false);
			}
			else
			{
				genData.Connect(systemHexGen);
			}
		}
	}
	
	private int PoisonDamage(int hexID)
	{
		if (clouds.ContainsKey(hexID))
		{
			// Every hex still in the cloud takes the flat baseDamage, whatever its strength.
			return baseDamage;
		}
		return 0;
	}
}
