using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public sealed class UnitEntity : MonoBehaviour
{
	[NonSerialized]
	public Unit Unit;
	[NonSerialized]
	public bool isSpawning;
	[NonSerialized]
	public bool isBeingDamaged;
	[NonSerialized]
	public bool isMovementPaused;

    private Attack[] attacks;

    private void Awake()
	{
		// Kinematic so physics never moves the unit.
		rigidbody.isKinematic = true;
		
		//mabye a tag would be better than a layer num read from attributes in the future
		if(Unit != null && Unit.dontChangeLayer == false)
		{
			foreach (Transform t in GetComponentsInChildren<Transform>())
			{
				//every component in telneren is in the unit layer
				t.gameObject.layer = LayerMask.NameToLayer("Unit");
				t.gameObject.tag = "Unit";
			}
		}

        attacks = GetComponentsInChildren<Attack>();
	}

	/// <summary>
	/// Attacks may or may not be visual, don't handle all of that here
	/// </summary>
	public Attack GetAttack(string attackName = "")
	{
        foreach (var attack in attacks)
		{
            if (attack.attackName == attackName)
                return attack;
		}
	    Debug.LogWarning(this + " does not have an attack called " + attackName);
		return null;
	}
}
