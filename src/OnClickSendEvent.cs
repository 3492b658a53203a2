/*
 * On click, passes eventName to GA.API.Design.NewEvent unless it is empty.
 */
using UnityEngine;

public sealed class OnClickSendEvent : MonoBehaviour
{
	public string eventName;

	private void OnClick()
	{
		if (!string.IsNullOrEmpty(eventName))
		{
			GA.API.Design.NewEvent(eventName);
		}
	}
}
