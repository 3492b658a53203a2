/*
 * A generator bound to one unit by unitID; Clone copies id and unitID into a new instance and
 * clones each condition and reaction into it.
 */
using UnityEngine;

[System.Serializable]
public sealed class UnitGenerator : Generator
{
	public int unitID = -1;
	
	public override Generator Clone()
	{
		UnitGenerator clone = new UnitGenerator();
		clone.id = id;
		clone.unitID = unitID;
		
		foreach(GeneratorCondition condition in conditions)
		{
			clone.conditions.Add(condition.Clone());
		}
		
		foreach(GeneratorReaction reaction in reactions)
		{
			clone.reactions.Add(reaction.Clone());
		}
		
		return clone;
	}
}
