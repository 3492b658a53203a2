/*
 * Runs the create-account form. A click builds a RegisterAccount from the fields, the checked
 * colour and the promo id, validates it locally and sends it. The UIButtonMessage on
 * createAccountButton is disabled while the request is out and serves as the in-flight flag.
 * Success tells the login window to go to the landing screen; failure shows the first server error
 * and highlights the matching fields. DisableTBMErrorState and OnSelectColour clear the highlights
 * field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneRen.Backend;
using TelneRen.Backend.VO;
using UnityEngine;

public sealed class RegisterUI : MonoBehaviour
{
	public GameObject loginWindow;
	public GameObject createAccountWindow;
	
	public UITextboxMagic usernameField;
	public UITextboxMagic passwordField;
	public UITextboxMagic passwordFieldConfirm;
	
	public GameObject colorsField;
	
	public GameObject usernameDetails;
	public UILabel usernameNameSuggestion;
	
	public GameObject usernameErrorHighlight;
	public GameObject passwordErrorHighlight;
	public GameObject confirmErrorHighlight;
	public GameObject colourErrorHighlight;
	
	public GameObject termsOfUse;
	public GameObject privacyPolicy;
	
	public GameObject createAccountButton;
	
	public GUISkin inputText;
	
	public GameObject messageBoxPrefab;
	
	/// <summary>
	/// Cached in Awake along with its colour, so DisableTBMErrorState can undo the red set by
	/// ValidateRequest.
	/// </summary>
	private UILabel usernameDetailsLabel;
	private Color usernameDetailsLabelColor;
	
	private static Dictionary<string, int> mapStringToColor;
	
	public void Awake()
	{
#warning Design event {register, screen:register, LoginScreen, 0}
		GA.API.Design.NewEvent("screen:register");
		// For any promo id other than 1, both legal links get an ExternalCall to "openModal" with
		// their own parameter, and their LinkToWebpage component is removed.
		if (TelneRenState.Instance.PromoId != 1)
		{
			// overwrite the openModal code with a html5 version
			var termsOfUseCall = (ExternalCall)termsOfUse.AddComponent(typeof(ExternalCall));
			termsOfUseCall.functionName = "openModal";
			termsOfUseCall.parameters.Add("http://play.game-portal.example/proxy.php?dest=tou");
			termsOfUse.GetComponent<LinkToWebpage>().Destroy();
			
			// overwrite the openModal code with a html5 version
			var privacyPolicyCall = (ExternalCall)privacyPolicy.AddComponent(typeof(ExternalCall));
			privacyPolicyCall.functionName = "openModal";
			privacyPolicyCall.parameters.Add("http://play.game-portal.example/proxy.php?dest=pp");
			privacyPolicy.GetComponent<LinkToWebpage>().Destroy();
		}
		usernameDetailsLabel = usernameDetails.GetComponent<UILabel>();
		usernameDetailsLabelColor = usernameDetailsLabel.color;
		
		Debug.Log(string.Format("{0}", TelneRenState.Instance.GetTestGroup()));
	}
	
	
	
	public void OnRegisterButtonClick()
	{
		UIButtonMessage button = createAccountButton.GetComponent<UIButtonMessage>();
		
		// The button's enabled state is the guard, so a click while a request is pending is
		// ignored.
		if (!Application.isLoadingLevel && button.enabled)
		{
			button.enabled = false;
			
			var register = new RegisterAccount(
				usernameField.text,
				passwordField.text,
				GetSelectedColor(),
				TelneRenState.Instance.PromoId);

			if (!ValidateRequest(register, passwordFieldConfirm.text))
			{
				// Re-enabled straight away, because no request is sent when local validation
				// fails.
				button.enabled = true;
				return;
			}

#warning Design event {register, button:create, LoginScreen, 0}
			GA.API.Design.NewEvent("register:button:create");
			
			DataService.Instance.Register(register, delegate (FormError error, EmptyResponse response) {
				button.enabled = true;
				
				if (error == null) {
#warning Design event {register, complete, LoginScreen, 0}
					GA.API.Design.NewEvent("register:complete");

					TelneRenUber.Instance.SaveUberXP();

					// LoginUI.GotoLandingScreen clears its isConnecting flag and loads
					// LandingScreen.
					loginWindow.SendMessage("GotoLandingScreen");

				} else {
					// Only the first error key and its first message are used. For example, a
					// "username" key with the message "already taken" records the taken event and
					// shows that message.
					var firstErrorMessage = error.errors[error.errors.Keys.First()][0];
					if (firstErrorMessage != String.Empty) {					
						if (error.errors.Keys.First().ToLower() == "username") {
#warning Design event {register, message:username:taken, LoginScreen, 0}
							GA.API.Design.NewEvent("register:message:username:taken");
						} else {
							GA.API.Design.NewEvent("register:message:" + error.errors.Keys.First().ToLower());
						}
						ShowMessageBox(firstErrorMessage);
					}
					
					var errorKey = error.errors.Keys.First().ToLower();
					Debug.Log(errorKey);
					// Matched by substring, so a key such as "username" lights the username
					// highlight, and any key containing "password" lights both password
					// highlights.
					if (errorKey.Contains("name")) {
						NGUITools.SetActive(usernameErrorHighlight, true);
					}
					
					if (errorKey.Contains("password")) {
						NGUITools.SetActive(passwordErrorHighlight, true);
						NGUITools.SetActive(confirmErrorHighlight, true);
					}
				}
			});
		}
	}
	
	


	

	/// <summary>
	/// Returns 1 to 10 for the first checked checkbox whose lower-cased name is a listed colour; a
	/// checked "Blue" gives 2. Checked boxes with other names are passed over, and 0 means none
	/// matched, which ValidateRequest reports as a missing colour.
	/// </summary>
	private int GetSelectedColor()
	{
		foreach (var checkbox in colorsField.GetComponentsInChildren<UICheckbox>())
		{
			if (checkbox.isChecked)
			{				
				switch (checkbox.name.ToLower())
				{
				case "black":
					return 1;
				case "blue":
					return 2;
				case "green":
					return 3;
				case "grey":
					return 4;
				case "orange":
					return 5;
				case "pink":
					return 6;
				case "purple":
					return 7;
				case "red":
					return 8;
				case "white":
					return 9;
				case "yellow":
					return 10;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Checks run in order and stop at the first failure, so each click reports one problem. A
	/// username under 4 characters, such as "abc", turns the details label red and lights its
	/// highlight without a message box; each other failure shows a box.
	/// </summary>
	private bool ValidateRequest(RegisterAccount request, string passwordConfirm) {
		bool valid = true;
		
		if (request.username.Length < 4) {
#warning Design event {register, message:username:length, LoginScreen, 0}
			GA.API.Design.NewEvent("register:message:username:length");
			usernameDetailsLabel.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			NGUITools.SetActive(usernameErrorHighlight, true);
			valid = false;

		} else if (request.password.Length == 0) {
#warning Design event {register, message:password:length, LoginScreen, 0}
			GA.API.Design.NewEvent("register:message:password:length");
			ShowMessageBox("Password is required.");
			NGUITools.SetActive(passwordErrorHighlight, true);
			valid = false;
		
		} else if (!request.password.Equals(passwordConfirm)) {
#warning Design event {register, message:password:mismatch, LoginScreen, 0}
			GA.API.Design.NewEvent("register:message:password:mismatch");
			ShowMessageBox("Passwords do not match");
			NGUITools.SetActive(confirmErrorHighlight, true);
			valid = false;
		
		} else if (request.color == 0) {
#warning Design event {register, message:color:missing, LoginScreen, 0}
			GA.API.Design.NewEvent("register:message:color:missing");
			ShowMessageBox("Choose a secret color");
			NGUITools.SetActive(colourErrorHighlight, true);
			valid = false;
		}
		
		return valid;
	}


	/// <summary>
	/// "Password" and "Password Confirm" both clear the two password highlights; "Username" also
	/// restores the cached label colour.
	/// </summary>
	public void DisableTBMErrorState(string textBoxName) {
		if (textBoxName.Equals("Username")) {
			NGUITools.SetActive(usernameErrorHighlight, false);
			usernameDetailsLabel.color = usernameDetailsLabelColor;
		} else if (textBoxName.Equals("Password") || textBoxName.Equals("Password Confirm")) {
			NGUITools.SetActive(passwordErrorHighlight, false);
			NGUITools.SetActive(confirmErrorHighlight, false);
		}
	}
	
	public void OnSelectColour() {
		NGUITools.SetActive(colourErrorHighlight, false);
	}

	/// <summary>
	/// Placed at a fixed local position and wired to call OnCloseMessageBox here; the text box
	/// controller stays off until then.
	/// </summary>
	public void ShowMessageBox(string message) {
		GameObject messageBoxPopup = NGUITools.AddChild(gameObject, messageBoxPrefab);
		messageBoxPopup.transform.localPosition = new Vector3(0, 120, -200);
		messageBoxPopup.GetComponent<MessageBoxUI>().Configure(gameObject, "OnCloseMessageBox" , message, string.Empty, "ok", "cancel", MessageBoxUI.MessageBoxType.notification);
		gameObject.GetComponent<UITextboxMagicController>().enabled = false;
	}


	public void OnCloseMessageBox(GameObject sender) {
		gameObject.GetComponent<UITextboxMagicController>().enabled = true;
	}

	/// <summary>
	/// Acts only when no level is loading and the create button's UIImageButton reports enabled. It
	/// then swaps back to the login window and returns text box control to it.
	/// </summary>
	public void OnGotoLoginClick()
	{
		if (!Application.isLoadingLevel && createAccountButton.GetComponent<UIImageButton>().isEnabled) 
		{
#warning Design event {register, button:close, LoginScreen, 0}
			GA.API.Design.NewEvent("register:button:close");

			NGUITools.SetActive(createAccountWindow, false);
			NGUITools.SetActive(loginWindow, true);
			loginWindow.GetComponent<UITextboxMagicController>().enabled = true;
		}
	}
}
