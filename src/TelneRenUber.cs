/*
 * Tracks uber mode statistics (XP, fewest turns and most kills) in fields backed by PlayerPrefs,
 * where -1 means not yet read. Getters load lazily and setters write straight through.
 * UpdateSavedStats compares the last level's statistics against the stored bests.
 */
using UnityEngine;

public class TelneRenUber : MonoBehaviour {

	private int xp = -1;
	private int minTurns = -1;
	private int mostKills = -1;
	
	// Returns the current TelneRenUber instance.
	public static TelneRenUber Instance
	{
		get
		{
			GameObject telneRenUber = GameObject.Find("TelneRenUber");
			if (telneRenUber == null)
			{
				telneRenUber = new GameObject("TelneRenUber", typeof(TelneRenUber));
				return telneRenUber.GetComponent<TelneRenUber>();
			}
			else
			{
				return telneRenUber.GetComponent<TelneRenUber>();
			}
		}
	}
	
	public int XP {
		get {
			xp = (xp == -1) ? LoadStat("UBER_XP"): xp;
			if(xp == -1) xp = 0;
			return xp;
		}
		set {
			xp = value;
			SaveStat("UBER_XP", xp);
		}
	}
	
	public int MinTurns {
		get {
			if(minTurns == -1)
			{
				if(PlayerPrefs.HasKey("UBER_MinTurns"))
				{
					minTurns = LoadStat("UBER_MinTurns");
				}
				else
				{
					// With no saved value, int.MaxValue makes sure the first completed run's turn
					// count is lower and gets stored.
					minTurns = int.MaxValue;
				}
			}
			return minTurns;
		}
		set {
			minTurns = value;
			SaveStat("UBER_MinTurns", minTurns);
		}
	}
	
	public int MostKills {
		get {
			// A missing key leaves the value at -1, so the next read checks PlayerPrefs again and
			// any kill count of 0 or more beats it.
			mostKills = (mostKills == -1) ? LoadStat("UBER_MostKills") : mostKills;
			return mostKills;
		}
		set {
			mostKills = value;
			SaveStat("UBER_MostKills", mostKills);
		}
	}

	public void SaveUberXP()
	{
		LandingScreenUI.startWithXP = XP;
	}
	
	public void UpdateSavedStats(bool complete)
	{
		// Fewest turns changes only for a completed run, while most kills is updated either way.
		if(complete)
		{
			//update minimum turns
			if(MinTurns > LevelStatistics.TurnsTaken)
			{
				MinTurns = LevelStatistics.TurnsTaken;
			}
		}
		
		//update most kills
		if(MostKills < LevelStatistics.EnemiesDefeated)
		{
			MostKills = LevelStatistics.EnemiesDefeated;
		}
	}
	
	public void ClearUberState()
	{
		XP = 0;
	}
	
	public int LoadStat(string statName)
	{
		return PlayerPrefs.HasKey(statName) ? PlayerPrefs.GetInt(statName): -1;
	}
	
	public void SaveStat(string statName, int val)
	{
		PlayerPrefs.SetInt(statName, val);
	}
}
