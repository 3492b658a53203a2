/*
 * Builds a batch action that runs one named attack of a unit. It looks the attack up on the unit,
 * passes it the target game objects (several units, or a single hex), and appends the attack's Run
 * coroutine to the batch.
 */
using System;
using System.Collections.Generic;

public sealed class AttackAction : BatchAction
{
	public AttackAction(UnitEntity unitEnt, UnitEntity target, string attackName = "") :
		this(unitEnt, new List<UnitEntity>() { target }, attackName)
	{
	}

	public AttackAction(UnitEntity unitEnt, List<UnitEntity> targets, string attackName = "")
	{
		Attack attack = unitEnt.GetAttack(attackName);

		if (attack == null)
		{
			UnityEngine.Debug.LogError(string.Format("Attack '{0}' does not exist on unit '{1}'", attackName, unitEnt));
			// When the attack is missing, the error is logged and nothing is appended.
			return;
		}

		List<UnityEngine.GameObject> gameObjects = new List<UnityEngine.GameObject>(targets.Count);
		foreach (UnitEntity target in targets)
		{
			gameObjects.Add(target.gameObject);
		}
		attack.Setup(gameObjects);

		Append(attack.Run());
	}

	public AttackAction(UnitEntity unitEnt, HexEntity hexEnt, string attackName = "")
	{
		Attack attack = unitEnt.GetAttack(attackName);

		if (attack == null)
		{
			UnityEngine.Debug.LogError(string.Format("Attack '{0}' does not exist on unit '{1}'", attackName, unitEnt));
			return;
		}

		attack.Setup(new List<UnityEngine.GameObject>() { hexEnt.gameObject });

		Append(attack.Run());
	}
}
