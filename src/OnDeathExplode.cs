/*
 * Adds alive and shrapnel roots and a forward offset to the ExplosionBaseEffect settings.
 */
using UnityEngine;

public sealed class OnDeathExplode : ExplosionBaseEffect {
	public GameObject aliveRoot = null;
	public GameObject shrapnelRoot = null;
	public float forwardOffset = 0.5f;
}
