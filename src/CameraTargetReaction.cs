/*
 * Turns a trigger into a camera instruction: if the generator is a unit generator whose unit still
 * exists, it sends either a pan-to-unit response or a resume response, each carrying startDelay
 * and endDelay.
 */
using UnityEngine;

[System.Serializable]
public sealed class CameraTargetReaction : GeneratorReaction
{
	public Type type;
	public float startDelay;
	public float endDelay;
	
	public static CameraTargetReaction Create()
	{
		return ScriptableObject.CreateInstance<CameraTargetReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		EventManager eventManager = EventManager.Instance;
		UnitGenerator unitGenerator = evt.quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if(unitGenerator != null)
		{
			int unitID = unitGenerator.unitID;
			Unit unit = evt.quest.unitData.GetUnitByID(unitID);
			if(unit != null)
			{
				switch(type)
				{
				case Type.PanTo:
					eventManager.SendEvent(new CameraTargetResponse(0, evt.quest.id, unitID, startDelay, endDelay));
					break;
				// Resume also needs the generator's unit to exist, though its response does not
				// name that unit.
				case Type.Resume:
					eventManager.SendEvent(new CameraResumeResponse(0, evt.quest.id, startDelay, endDelay));
					break;
				}
			}
		}
	}
	
	public enum Type
	{
		PanTo,
		Resume,
	}
}
