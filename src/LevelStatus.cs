/*
 * Level progress states, plus test groups A to F; TestGroup.None and NoTest share zero.
 */
using UnityEngine;

	public enum LevelStatus
	{
		None = 0,
		Locked = 1,
		Unlocked = 2,
		Completed = 3
	}

	public enum TestGroup
	{
		NoTest = 0,
		A,
		B,
		C,
		D,
		E,
		F,
		None = NoTest
	}
