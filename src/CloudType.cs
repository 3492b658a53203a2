/*
 * Two cloud kinds, Poison and Smoke, numbered from zero.
 */
using UnityEngine;

public enum CloudType{
	Poison,
	Smoke
}
