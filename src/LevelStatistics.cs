using System.Collections.Generic;

/// <summary>
/// What the level being played has earned, for the end screens and the progress update. Reset when
/// a quest is created and when the end screens close.
/// </summary>
public static class LevelStatistics
{
	public static int TurnsTaken;
	public static int EnemiesDefeated;
	/// <summary>
	/// Set when a quest is created; Reset keeps it, so it still names the last level's mode.
	/// </summary>
	public static GameMode Mode;

	/// <summary>
	/// The human squad, lost units included; dead ones stay, units taken over by the AI leave.
	/// </summary>
	public static readonly List<Unit> Units = new List<Unit>();

	/// <summary>
	/// Bit 1 &lt;&lt; medalID for each medal won.
	/// </summary>
	public static int Medals { get; private set; }

	/// <summary>
	/// XP from kills and rewards (DefeatEnemy).
	/// </summary>
	public static int XpFromEnemies { get; private set; }

	public static int UnitCount
	{
		get { return Units.Count; }
	}

	/// <summary>
	/// The sum the level end screen counts up: enemy XP, 10 for each of the three medals and 20 for
	/// each surviving unit.
	/// </summary>
	public static int EarnedXP
	{
		get
		{
			int xp = XpFromEnemies;
			for (int medalID = 0; medalID < 3; ++medalID)
			{
				if (HasMedal(medalID))
					xp += 10;
			}
			foreach (Unit unit in Units)
			{
				if (unit.health > 0)
					xp += 20;
			}
			return xp;
		}
	}

	public static void Reset()
	{
		TurnsTaken = 0;
		EnemiesDefeated = 0;
		Medals = 0;
		XpFromEnemies = 0;
		Units.Clear();
	}

	public static void DefeatEnemy(int xp)
	{
		XpFromEnemies += xp;
	}

	public static void AwardMedal(int medalID)
	{
		Medals |= 1 << medalID;
	}

	public static bool HasMedal(int medalID)
	{
		return (Medals & (1 << medalID)) != 0;
	}

	/// <summary>
	/// A unit already counted (same id) is not added again.
	/// </summary>
	public static void AddUnit(Unit unit)
	{
		if (!Units.Exists(u => u.id == unit.id))
		{
			Units.Add(unit);
		}
	}

	public static void RemoveUnit(Unit unit)
	{
		Units.RemoveAll(u => u.id == unit.id);
	}
}
