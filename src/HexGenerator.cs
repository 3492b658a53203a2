/*
 * Generator placed on a hex by hexID; Clone copies id and hexID and clones each condition and
 * reaction into new lists.
 */
using System;

[Serializable]
public sealed class HexGenerator : Generator {
	public int hexID = -1;

	public HexGenerator() {
	}

	public override Generator Clone() {
		var clone = new HexGenerator();
		clone.id = id;
		clone.hexID = hexID;
		foreach (var condition in conditions) {
			clone.conditions.Add(condition.Clone());
		}
		foreach (var reaction in reactions) {
			clone.reactions.Add(reaction.Clone());
		}
		return clone;
	}
}
