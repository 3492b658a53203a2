/*
 * Turns on the conditions of the generator named by generatorID and reports it, also switching on
 * the interactive hex effect when that generator is a hex generator showing one.
 */
using System;

[Serializable]
public sealed class EnableReaction : GeneratorReaction
{
	public static new EnableReaction Create()
	{
		return CreateInstance<EnableReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var generator = evt.quest.generatorData.GetGeneratorByID(generatorID);
		if (generator != null)
		{
			generator.EnableConditions();
			
			var events = EventManager.Instance;
			events.SendEvent(new EnableResponse(0, evt.quest.id, generatorID));
			
			if(generator is HexGenerator && ((HexGenerator)generator).ShowInteractiveEffect)
			{
				events.SendEvent(new ToggleInteractiveHexResponse(0, evt.quest.id, ((HexGenerator)generator).hexID, true));
			}
		}
	}
}
