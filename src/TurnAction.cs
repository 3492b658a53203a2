/*
 * A batch action holding one rotation coroutine, chosen by the constructor: turn to the identity
 * rotation, turn to face a point, or rotate a fixed number of degrees about the local up axis.
 * Speeds come from the unit's rotationSpeed unless one is passed in.
 */
using UnityEngine;
using System.Collections;

public class TurnAction : BatchAction
{
	public TurnAction(UnitEntity ent)
	{
		Unit unit = ent.Unit;
		Append(Turn(ent.transform, unit.rotationSpeed));
	}
	
	public TurnAction(UnitEntity ent, float degrees)
	{
		Unit unit = ent.Unit;
		Append(Rotate(ent.transform, degrees, unit.rotationSpeed));
	}
	
	public TurnAction(UnitEntity ent, float degrees, float rotationSpeed)
	{
		Append(Rotate(ent.transform, degrees, rotationSpeed));
	}
	
	public TurnAction(UnitEntity ent, Vector3 target, bool snapTurn = false)
	{
		Unit unit = ent.Unit;
		Append(Turn(ent.transform, target, unit.rotationSpeed, snapTurn));
	}
	
	private IEnumerator Turn(Transform xform,float rotationSpeed)
	{
		Quaternion rot = Quaternion.AngleAxis(0, Vector3.forward);
		// Steps toward the identity rotation at rotationSpeed degrees per second until within half
		// a degree of it.
		while (Quaternion.Angle(xform.rotation, rot) > 0.5f)
		{
			rot = Quaternion.AngleAxis(0, Vector3.forward);
			xform.rotation = Quaternion.RotateTowards(xform.rotation, rot, Time.deltaTime*rotationSpeed);
			yield return null;
		}
	}
	
	private IEnumerator Turn(Transform xform, Vector3 target, float rotationSpeed, bool snapTurn)
	{
		Vector3 viewVec = target - xform.position;
		// A target at the unit's own position gives no direction, so no turn happens.
		if (viewVec == Vector3.zero) 
			yield break;

		Quaternion rot = Quaternion.LookRotation(viewVec);
		if (snapTurn)
			rotationSpeed *= 6;
		
		while (Quaternion.Angle(xform.rotation, rot) > 0.5f)
		{
			xform.rotation = Quaternion.RotateTowards(xform.rotation, rot, Time.deltaTime*rotationSpeed);
			yield return null;
		}
	}
	
	
	/// <summary>
	/// Turns by speed × deltaTime degrees each frame and subtracts each step from degrees until the
	/// remainder reaches zero; for example, 90 degrees at 180 per second with 0.02 s frames takes
	/// 25 steps of 3.6 degrees. Negative degrees turn the other way, and the last step can
	/// overshoot by less than one step.
	/// </summary>
	private IEnumerator Rotate(Transform xform, float degrees, float speed)
	{
		while (true)
		{
			var amount = (Vector3.up * Time.deltaTime * speed);
			if (degrees > 0)
			{
				xform.Rotate(amount);
				degrees -= amount.y;
				if (degrees <= 0)
					break;
			}
			else
			{
				xform.Rotate(-amount);
				degrees += amount.y;
				if (degrees >= 0)
					break;
			}
			
			yield return null;
		}
	}
}
