/*
 * Two modes numbered from one, so a default (zero) value matches neither.
 */
using UnityEngine;

	public enum GameMode
	{
		Story = 1,
		Adventure = 2
	}
