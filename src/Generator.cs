/*
 * Base for a generator: an id plus ordered lists of conditions and reactions that it owns. Every
 * add, set or SetID call stamps the generator's id onto the child's generatorID. A child added
 * before SetID therefore carries the old id until SetID runs again. Removing or replacing a child
 * calls Destroy on the one being dropped, while swaps only reorder. Lookups by connection string
 * return the first child whose ContainsConnection matches, or null.
 */
using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public abstract class Generator {
	public abstract Generator Clone();

	public int id = -1;

	[JsonAlias("generatorConditions")]
	public List<GeneratorCondition> conditions = new List<GeneratorCondition>();

	[JsonAlias("generatorReactions")]
	public List<GeneratorReaction> reactions = new List<GeneratorReaction>();

	protected Generator() {
	}

	[JsonIgnore]
	public bool Interactive {get {
		foreach (var condition in conditions) {
			if (!condition.Passive && condition.Active) {
				return true;
			}
		}
		return false;
	}}

	[JsonIgnore]
	public bool ShowInteractiveEffect {get {
		foreach (var condition in conditions) {
			if (!condition.Passive && condition.Active && condition.showInteractiveEffect) {
				return true;
			}
		}
		return false;
	}}

	[JsonIgnore]
	public int ConditionCount {get {
		return conditions.Count;
	}}
	[JsonIgnore]
	public int ReactionCount {get {
		return reactions.Count;
	}}
	
	/// <summary>
	/// Also rewrites generatorID on every condition and reaction already held, keeping them in step
	/// with the new id.
	/// </summary>
	public void SetID(int id) {
		this.id = id;
		foreach (var condition in conditions) {
			condition.generatorID = id;
		}
		foreach (var reaction in reactions) {
			reaction.generatorID = id;
		}
	}

	public bool HasCondition(string conn) {
		foreach (var condition in conditions) {
			if (condition.ContainsConnection(conn)) {
				return true;
			}
		}
		return false;
	}

	public GeneratorCondition GetCondition(int i) {
		return conditions[i];
	}

	public GeneratorCondition GetCondition(string conn) {
		foreach (var condition in conditions) {
			if (condition.ContainsConnection(conn)) {
				return condition;
			}
		}
		return null;
	}

	public void AddCondition(GeneratorCondition condition) {
		condition.generatorID = id;
		conditions.Add(condition);
	}

	public void RemoveCondition(int i) {
		var condition = conditions[i];
		condition.Destroy();
		conditions.RemoveAt(i);
	}

	/// <summary>
	/// Walks backward so RemoveAt never shifts an unvisited item into the current index; every
	/// matching condition is destroyed and removed, not just the first.
	/// </summary>
	public void RemoveCondition(string conn) {
		for (int i = conditions.Count - 1; i >= 0; i--) {
			var condition = conditions[i];
			if (condition.ContainsConnection(conn)) {
				condition.Destroy();
				conditions.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Destroys whatever sits at index i before overwriting it; the index must already exist, since
	/// the list is indexed here, not grown.
	/// </summary>
	public void SetCondition(GeneratorCondition condition, int i) {
		if (conditions[i] != null) {
			conditions[i].Destroy();
		}
		condition.generatorID = id;
		conditions[i] = condition;
	}

	/// <summary>
	/// Only reorders; neither condition is destroyed or re-stamped.
	/// </summary>
	public void SwapConditions(int i0, int i1) {
		var condition0 = conditions[i0];
		var condition1 = conditions[i1];
		conditions[i0] = condition1;
		conditions[i1] = condition0;
	}

	public bool HasReaction(string conn) {
		foreach (var reaction in reactions) {
			if (reaction.ContainsConnection(conn)) {
				return true;
			}
		}
		return false;
	}

	public GeneratorReaction GetReaction(int i) {
		return reactions[i];
	}

	public GeneratorReaction GetReaction(string conn) {
		foreach (var reaction in reactions) {
			if (reaction.ContainsConnection(conn)) {
				return reaction;
			}
		}
		return null;
	}

	public void AddReaction(GeneratorReaction reaction) {
		reaction.generatorID = id;
		reactions.Add(reaction);
	}

	public void RemoveReaction(int i) {
		var reaction = reactions[i];
		reaction.Destroy();
		reactions.RemoveAt(i);
	}

	public void RemoveReaction(string conn) {
		for (int i = reactions.Count - 1; i >= 0; i--){
			var reaction = reactions[i];
			if (reaction.ContainsConnection(conn)) {
				reaction.Destroy();
				reactions.RemoveAt(i);
			}
		}
	}

	public void SetReaction(GeneratorReaction reaction, int i) {
		if (reactions[i] != null) {
			reactions[i].Destroy();
		}
		reaction.generatorID = id;
		reactions[i] = reaction;
	}

	public void SwapReactions(int i0, int i1) {
		var reaction0 = reactions[i0];
		var reaction1 = reactions[i1];
		reactions[i0] = reaction1;
		reactions[i1] = reaction0;
	}

	public void EnableConditions() {
		foreach (var condition in conditions) {
			condition.enabled = true;
		}
	}

	public void DisableConditions() {
		foreach (var condition in conditions) {
			condition.enabled = false;
		}
	}

	/// <summary>
	/// Destroys each child first and then empties both lists, leaving the generator with no
	/// conditions or reactions.
	/// </summary>
	public void Destroy() {
		foreach (var condition in conditions) {
			condition.Destroy();
		}
		foreach (var reaction in reactions) {
			reaction.Destroy();
		}
		conditions.Clear();
		reactions.Clear();
	}
}
