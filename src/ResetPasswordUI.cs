/*
 * Sends a password reset request for the typed username and promo id, with the request button
 * disabled until the reply. The callback does not look at error: it clears the field, swaps to the
 * success window and re-enables the button.
 */
using TelneRen.Backend;
using TelneRen.Backend.VO;
using UnityEngine;

public sealed class ResetPasswordUI : MonoBehaviour
{
	
	public GameObject resetPasswordWindow;
	public GameObject successResetPasswordWindow;

	public UIButton requestLinkButton;
	public UITextboxMagic usernameField;
	
	
	private void OnRequestLinkClick()
	{
		requestLinkButton.isEnabled = false;
		var reset = new PasswordReset(usernameField.text, TelneRenState.Instance.PromoId);

		DataService.Instance.ResetPassword(
			reset,
			delegate (GenericError error, EmptyResponse response) { 
			usernameField.text = string.Empty;
			resetPasswordWindow.SetActive(false);
			successResetPasswordWindow.SetActive(true);
			requestLinkButton.isEnabled = true;
			 } 
		);
	}
}
