using UnityEngine;

public static class Security {
	
	// Name of the file downloaded
	private const string BINARY_NAME = "telneren.unity3d";
	
	// Security levels
	/*
	 0 - No checks
	 1 - Check URL and Webplayer
	 2 - Check URL, Webplayer, and Webplayer Security Check
	 3 - Check URL, Webplayer, Webplayer Security Check, and Genuine Check
	 4 - Check URL, Webplayer, Webplayer Security Check, Genuine Check, and Binary Filename
	 */
	private static readonly int SECURITY_LEVEL = 0;
	
	// Regular expression to only match urls from the game's own hosts
	private static readonly System.Text.RegularExpressions.Regex URL_REGEX = new System.Text.RegularExpressions.Regex(@"^(http|https):\/\/.*\.(game\.example|cdn\.game\.example)\/");
	
	/// <summary>
	/// Returns false when the build runs somewhere the current level does not allow. Each level
	/// adds its checks on top of the levels below it.
	/// </summary>
	public static bool DoSecurityCheck() {
		// Edit-mode calls, the editor and iPhone builds always pass, whatever the level.
		if( !Application.isPlaying ) return true;
		if( Application.isEditor ) return true;
		if( Application.platform == RuntimePlatform.IPhonePlayer ) return true;
		if( SECURITY_LEVEL >= 1 ) {
			// From level 1 up, only a web player page whose URL matches the regex may run.
			if( !Application.isWebPlayer ) return false;
			if( !URL_REGEX.IsMatch( Application.absoluteURL ) ) return false;
		}
		if( SECURITY_LEVEL >= 2 && !Application.webSecurityEnabled ) return false;
		// The genuine check is applied only where the platform can report it.
		if( SECURITY_LEVEL >= 3 && Application.genuineCheckAvailable && !Application.genuine ) return false;
		// Level 4 also requires the downloaded file to have the expected name.
		if( SECURITY_LEVEL >= 4 && Application.srcValue != BINARY_NAME ) return false;
		return true;
	}
	
}
