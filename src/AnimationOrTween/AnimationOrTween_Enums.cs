using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the animation if the script gets disabled.
	/// </summary>

	public enum DisableCondition
	{
		DoNotDisable = 0,
		DisableAfterForward = 1,
		/// <summary>
		/// Values match Direction: 1 disables after playing forward, -1 after playing in reverse.
		/// </summary>
		DisableAfterReverse = -1,
	}

	/// <summary>
	/// What to do with the animation when it gets enabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}

	/// <summary>
	/// Direction that the tween is supposed to play.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		/// <summary>
		/// Toggle is zero and sits between the two signed directions, so the sign alone gives the
		/// way to play.
		/// </summary>
		Toggle = 0,
		Forward = 1,
	}
}
