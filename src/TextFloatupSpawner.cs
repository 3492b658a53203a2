/*
 * Shows an experience number over a unit when it dies. The number is the unit's own reward if it
 * has one, otherwise the default that BugExpMap gives for its prefab name; if neither exists,
 * nothing is shown.
 */
using UnityEngine;

public class TextFloatupSpawner : MonoBehaviour 
{
	public TextFloatup ExperienceFloatupPrefab;
	
	FollowUnitCamera followUnitCamera;
	Unit unit;
	Quest quest;
	
	void Start()
	{
		var unitEntity = GetComponent<UnitEntity>();
		unit = unitEntity.Unit;
	}
	
	void OnUnitHealthUpdateEvent(UnitHealthUpdateEvent evt)
	{
	}
	
	void OnDeath()
	{
		if (unit.HasExperience)
			SpawnFloatup(unit.experienceReward);
		else if (BugExpMap.HasDefault(unit.PrefabName))
			SpawnFloatup(BugExpMap.GetDefaultExp(unit.PrefabName));
	}
	
	void SpawnFloatup(int xp)
	{
		// Spawned at this object's position with the main camera's rotation, then given the number
		// as its text.
		TextFloatup floatup = Instantiate(ExperienceFloatupPrefab, transform.position,
				Camera.main.transform.rotation) as TextFloatup;
		floatup.Text = xp.ToString();
	}
}
