/*
 * On each trigger, spends two points from the attached web. When the activating unit is the webbed
 * unit and the web still holds, it also sends an OnUnwebMinor message.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class WormWebReaction : GeneratorReaction
{
	public WormWeb web;

	public WormWebReaction()
	{
	}

	public static WormWebReaction Create()
	{
		return ScriptableObject.CreateInstance<WormWebReaction>();
	}

	protected override void Trigger(TriggerEvent evt)
	{
		if (this.web != null)
		{
			if (evt.activatorID == web.unit.id)
			{
				web.Update(2);
				if (web.IsActive)
				{
					EventManager.Instance.SendEvent(new SendMessageResponse(0, evt.quest.id, web.unit.id, "OnUnwebMinor", null, false, null));
				}

			}
			else
			{
				web.Update(2);
			}
		}
	}
}
