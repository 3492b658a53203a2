/*
 * Fills in a popup's title and message. Depending on the type, it shows either the single
 * understood button or the confirm pair, and wires the chosen button to call functionName on
 * closeTarget.
 */
using UnityEngine;

public class MessageBoxUI : MonoBehaviour {
	[SerializeField]
	private UIButtonMessage understoodButtonMessage;
	[SerializeField]
	private UIButtonMessage okayButtonMessage;
	[SerializeField]
	private UILabel understoodButtonLabel;
	[SerializeField]
	private UILabel okayButtonLabel;
	[SerializeField]
	private UILabel cancelButtonLabel;
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel message;

	public enum MessageBoxType {notification, confirmation };
	public void Configure(GameObject closeTarget, string functionName, string messageText = "", string titleText = "", string confirmButtonText = "ok", string cancelButtonText = "cancel", MessageBoxType type = MessageBoxType.notification) {
		title.text = titleText;
		message.text = messageText;

		// The children "Confirm Buttons" and "Understood Button" must exist under those names, or
		// FindChild returns null and the .gameObject access throws.
		GameObject confirm = transform.FindChild("Confirm Buttons").gameObject;

		// Notification hides the confirm pair. Confirmation hides the understood button and sets
		// the cancel label, but only the okay button gets the close target and function name.
		switch (type) {
		case MessageBoxType.notification:
			confirm.SetActive(false);

			understoodButtonLabel.text = confirmButtonText;
			understoodButtonMessage.target = closeTarget;
			understoodButtonMessage.functionName = functionName;
			break;

		case MessageBoxType.confirmation:
			transform.FindChild("Understood Button").gameObject.SetActive(false);

			okayButtonLabel.text = confirmButtonText;
			cancelButtonLabel.text = cancelButtonText;
			okayButtonMessage.target = closeTarget;
			okayButtonMessage.functionName = functionName;
			break;
		}
	}

	private void OnMessageBoxClose(GameObject button) {
		gameObject.Destroy();
	}
}
