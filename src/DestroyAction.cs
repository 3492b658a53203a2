/*
 * Declares a batch action subclass whose constructor adds nothing to the base constructor.
 */
using UnityEngine;

public class DestroyAction : BatchAction
{
	public DestroyAction ()
	{
	}
}
