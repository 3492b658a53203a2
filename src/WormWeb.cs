/*
 * Holds a unit in a web. Apply saves the unit's move range, move bonus and attack range, sets them
 * to zero, and starts a two-point counter that is mirrored in unit.web. Update subtracts
 * action-point costs and raises OnUnweb when the counter reaches zero. Unapply restores the saved
 * values and clears web.
 */
using System;
using LitJson;
using UnityEngine;

public sealed class WormWeb 
{
	public event Action<WormWeb> OnUnweb;

	public readonly Unit unit;
	public readonly int hexID;
	private int actionPointsLeft;
	private int moveRange;
	private int moveBonus;
	private int attackRange;
  
	public WormWeb(Unit unit)
	{
		this.unit = unit;
		this.hexID = unit.hexID;
	}

	public bool IsActive
	{
		get { return actionPointsLeft > 0; }
	}

	public void Apply()
	{
		moveRange = unit.moveRange;
		moveBonus = unit.moveBonus;
		attackRange = unit.attackRange;
		unit.moveRange = 0;
		unit.moveBonus = 0;
		unit.attackRange = 0;
		Reapply();
	}

	public void Reapply()
	{
		actionPointsLeft = unit.web = 2;
	}

	public void Unapply()
	{
		unit.moveRange = moveRange;
		unit.moveBonus = moveBonus;
		unit.attackRange = attackRange;
		unit.web = 0;
	}

	public void Update(int actionPointCost)
	{
		// This guard keeps OnUnweb from firing again once the counter is spent.
		if (actionPointsLeft > 0)
		{
			actionPointsLeft -= actionPointCost;
			if (actionPointsLeft <= 0)
			{
				if (OnUnweb != null)
					OnUnweb(this);
			}
		}
	}

	public override string ToString()
  {
    return string.Format("[WormWeb] actionPointsLeft:{0}, hexID:{1}, unitID:{2}", this.actionPointsLeft, this.hexID, this.unit.id);
  }
}
