/*
 * Runs the login screen. Awake shows the login window, hides account creation, and can jump
 * straight to registration through the static showRegisterOnStart flag. A login click validates
 * the two fields, disables the button, sets isConnecting and sends the request. The callback
 * clears the flag, then either streams in LandingScreen through the GotoLevel coroutine or shows a
 * message box and error markers. The shared isConnecting flag keeps login, the switch to
 * registration and level loading from starting while one of them is under way.
 */
using System;
using System.Collections;
using TelneRen.Backend;
using TelneRen.Backend.VO;
using UnityEngine;

public sealed class LoginUI : MonoBehaviour
{
	/// <summary>
	/// Read and cleared in Awake, so a true value opens the create-account window only the next
	/// time this screen wakes.
	/// </summary>
	public static bool showRegisterOnStart;

	public GameObject loginWindow;
	public GameObject createAccountWindow;

	public GameObject usernameError;
	public GameObject passwordError;

	public UITextboxMagic usernameField;
	public UITextboxMagic passwordField;
	
	public UILabel errorLabel;
	public UILabel statusLabel;

	public GameObject messageBoxPrefab;
	public UIImageButton loginButton;
	public GUISkin inputText;
	
	/// <summary>
	/// True from sending a login request until its callback runs, and set again once GotoLevel
	/// starts loading; OnLoginButtonClick, OnGotoRegisterClick and GotoLevel all check it.
	/// </summary>
	private bool isConnecting;
	
	// Use this for initialization
	void Awake ()
	{
#warning Design event {login, screen:login, LoginScreen, 0}
		GA.API.Design.NewEvent("screen:login");

		NGUITools.SetActive(loginWindow, true);
		NGUITools.SetActive(createAccountWindow, false);
		PlayerPrefs.SetInt("ChapterSelectMap", 0);
		if (showRegisterOnStart)
		{
			showRegisterOnStart = false;
			OnGotoRegisterClick();
		}
	}
	
	/// <summary>
	/// Hiding pushes the panel back to z 20 and deactivates both text fields; showing restores z 0
	/// and the fields.
	/// </summary>
	private void DisplayLoginPanel(bool show) {
		if (show) {
			transform.localPosition = Vector3.zero;
			usernameField.gameObject.SetActive(true);
			passwordField.gameObject.SetActive(true);
		} else {
			transform.localPosition = new Vector3(0, 0, 20);
			usernameField.gameObject.SetActive(false);
			passwordField.gameObject.SetActive(false);
		}
	}
	
	
	public void OnLoginButtonClick() {
		if (!isConnecting)
		{
			GA.API.Design.NewEvent("login:button:login");

			var login = new Login(usernameField.text, passwordField.text);

			// If validation fails, the button is never disabled, and ValidateForm has already
			// shown a message box.
			if (ValidateForm(login.username, login.password)) {
				loginButton.isEnabled = false;
				isConnecting = true;
	
				SetStatusText("Connecting to server...");
				DataService.Instance.Login(login, delegate (GenericError error, EmptyResponse response) {
					// Cleared first so that GotoLevel, which returns at once while the flag is
					// set, can run on success.
					isConnecting = false;
				
					if (error == null) {
#warning Design event {login, complete, LoginScreen, 0}
						GA.API.Design.NewEvent("login:complete");
					
						StartCoroutine(GotoLevel("LandingScreen"));
					} else {
						// A 401 marks the password field and still falls through to the checks
						// below, so a message box is shown as well.
						if (error.status == 401) {
#warning Design event {login, message:password:incorrect, LoginScreen, 0}
							GA.API.Design.NewEvent("login:message:password:incorrect");
							NGUITools.SetActive(passwordError, true);
						}
						if (error.status == DataService.ERROR_NO_CONN) {
							ShowMessageBox("Unable to connect to server. Please check your internet connection.");
						} else {
							ShowMessageBox(error.message);
							// The server text picks the markers: a message such as "Invalid
							// username or password" lights both.
							var lowerCaseMessage = error.message.ToLower();
							if(lowerCaseMessage.Contains("username")) {
								NGUITools.SetActive(usernameError, true);
							}
							if(lowerCaseMessage.Contains("password")) {
								NGUITools.SetActive(passwordError, true);
							}
						}
					}
					SetStatusText(string.Empty);
				});
			}
		}
	}
	
	/// <summary>
	/// Adds the popup as a child 30 units nearer on z than this panel, wired to call
	/// OnCloseMessageBox here. It also re-enables the login button, which is how the button returns
	/// after a failed login, and turns off the text box controller until the box closes.
	/// </summary>
	public void ShowMessageBox(string message) {
		GameObject messageBoxPopup = NGUITools.AddChild(gameObject, messageBoxPrefab);
		messageBoxPopup.transform.localPosition = new Vector3(0, 0, transform.localPosition.z - 30);
		messageBoxPopup.GetComponent<MessageBoxUI>().Configure(gameObject, "OnCloseMessageBox", message, string.Empty, "ok", "cancel", MessageBoxUI.MessageBoxType.notification);
		loginButton.isEnabled = true;
		
		GetComponent<UITextboxMagicController>().enabled = false;
	}
	
	
	public void OnCloseMessageBox(GameObject sender) {
		GetComponent<UITextboxMagicController>().enabled = true;
	}
	
	
	/// <summary>
	/// Only checks that each field is non-empty, username first, so at most one box and one marker
	/// appear per click.
	/// </summary>
	private bool ValidateForm(string username, string password) {
		if (username.Length == 0) {
#warning Design event {login, message:username:missing, LoginScreen, 0}
			GA.API.Design.NewEvent("login:message:username:missing");
			NGUITools.SetActive(usernameError, true);
			ShowMessageBox("Please enter your user name");						  
			
			return false;
		}
		
		if (password.Length == 0) {
#warning Design event {login, message:password:missing, LoginScreen, 0}
			GA.API.Design.NewEvent("login:message:password:missing");
			NGUITools.SetActive(passwordError, true);
			ShowMessageBox("Please enter your password");
			
			return false;
		}
		
		
		return true;
	}
	
	
	/// <summary>
	/// Raises background loading priority and polls once per frame until the streamed level can
	/// load, showing progress. For example, a stream progress of 0.427 displays "Loading content...
	/// 42%" after the int cast. Setting isConnecting first turns repeat calls into no-ops, so a
	/// second click cannot start a second load.
	/// </summary>
	private IEnumerator GotoLevel(string levelName) {
		if (!isConnecting)
		{
			isConnecting = true;
			Application.backgroundLoadingPriority = ThreadPriority.High;
			while(!Application.CanStreamedLevelBeLoaded(levelName)) {	
				var percent = (int)(Application.GetStreamProgressForLevel(levelName) * 100);
				SetStatusText("Loading content... " + percent + "%");
				yield return null;
			}
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			Application.LoadLevel(levelName);
		}
	}
	
	/// <summary>
	/// Clears isConnecting so GotoLevel is not blocked; RegisterUI sends this by name after a
	/// successful registration.
	/// </summary>
	public void GotoLandingScreen() {
		isConnecting = false;
		StartCoroutine(GotoLevel("LandingScreen"));

	}

	/// <summary>
	/// Does nothing while a login request is in flight, because GotoLevel returns at once when
	/// isConnecting is set.
	/// </summary>
	public void OnSkipButtonClick()
	{
		StartCoroutine(GotoLevel("LandingScreen"));
	}


	public void OnGotoRegisterClick() {
		if (!isConnecting) {
#warning Design event {login, button:create, LoginScreen, 0}
			GA.API.Design.NewEvent("login:button:create");

			NGUITools.SetActive(createAccountWindow, true);
			createAccountWindow.GetComponent<UITextboxMagicController>().enabled = true;
			loginWindow.GetComponent<UITextboxMagicController>().enabled = false;
		}
	}


	/// <summary>
	/// "Password" clears both the password and username markers, "Username" clears only its own,
	/// and other names do nothing.
	/// </summary>
	public void DisableTBMErrorState(string textBoxName) {
		if (textBoxName == "Username") {
			NGUITools.SetActive(usernameError, false);
		} else if (textBoxName == "Password") {
			NGUITools.SetActive(passwordError, false);
			NGUITools.SetActive(usernameError, false);
		}
	}
	
	/// <summary>
	/// SetStatusText and SetErrorText each blank the other label, so only one of the two shows
	/// text.
	/// </summary>
	private void SetStatusText(string statusText)
	{
		errorLabel.text = string.Empty;
		statusLabel.text = statusText;
	}
	
	private void SetErrorText(string errorText)
	{
		statusLabel.text = string.Empty;
		errorLabel.text = errorText;
	}
	

	/// <summary>
	/// Sets WelcomeUI.autoLoadUber before loading Welcome, under the same isConnecting guard.
	/// </summary>
	private void OnReplayIntro() {
		WelcomeUI.autoLoadUber = true;
		StartCoroutine(GotoLevel("Welcome"));
	}
}
