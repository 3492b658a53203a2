/*
 * Turns off the conditions of the generator named by generatorID and reports it, also switching
 * off the interactive hex effect when that generator is a hex generator showing one.
 */
using System;

[Serializable]
public sealed class DisableReaction : GeneratorReaction
{
	public static new DisableReaction Create()
	{
		return CreateInstance<DisableReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var generator = evt.quest.generatorData.GetGeneratorByID(generatorID);
		if (generator != null)
		{
			generator.DisableConditions();
			
			var events = EventManager.Instance;
			events.SendEvent(new DisableResponse(0, evt.quest.id, generatorID));
			
			if(generator is HexGenerator && ((HexGenerator)generator).ShowInteractiveEffect)
			{
				events.SendEvent(new ToggleInteractiveHexResponse(0, evt.quest.id, ((HexGenerator)generator).hexID, false));
			}
		}
	}
}
