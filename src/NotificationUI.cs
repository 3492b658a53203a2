/*
 * Fills a notification's labels. On dismiss, it sends a stored method name to a target if one is
 * set, then calls Destroy on the parent's game object.
 */
using UnityEngine;

public class NotificationUI : MonoBehaviour
{
	public UILabel title;
	public UILabel subtitle;
	public UILabel description;
	public UILabel buttonLabel;
	
	private GameObject target;
	private string targetMethod;

	public void Configure(string title, string subtitle, string description, string buttonText = "Done", GameObject target = null, string targetMethod = "")
	{
		this.title.text = title;
		this.subtitle.text = subtitle;
		this.description.text = description;
		this.target = target;
		this.targetMethod = targetMethod;
		this.target = target;
		this.buttonLabel.text = buttonText;
	}
		   
	public void OnDismiss() {
		// Requires both a target and a non-empty method name; the message is sent with no
		// argument.
		if (target != null && !string.IsNullOrEmpty(targetMethod)) {
			target.SendMessage(targetMethod);
		}
		transform.parent.gameObject.Destroy();
	}
	
	
}
