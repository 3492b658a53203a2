/*
 * Each click toggles pause. Pausing saves the current time scale, sets it to zero, shows the pause
 * menu and sends a block event. Unpausing restores the saved scale, hides the menu and sends an
 * unblock event.
 */
using UnityEngine;

/// <summary>
/// Toggles the pause state of the game.
/// </summary>
public class HUDPauseButton : MonoBehaviour
{
	public UILabel label;
	public GameObject pauseMenu;

	private bool paused;
	private float savedTimeScale = 1;
	
	/// <summary>
	/// Toggle the pause setting
	/// </summary>
	public void OnClick()
	{
		if (paused)
		{
			Time.timeScale = savedTimeScale;
			label.text = "||";
			label.color = Color.black;
			pauseMenu.SetActive(false);
			EventManager.Instance.SendEvent(new UnblockEngineUpdateEvent());
		}
		else
		{
			savedTimeScale = Time.timeScale;
			Time.timeScale = 0;
			label.text = ">";
			label.color = Color.yellow;
			pauseMenu.SetActive(true);
			EventManager.Instance.SendEvent(new BlockEngineUpdateEvent());
		}
		
		paused = !paused;

		GA.API.Design.NewEvent("button:pause_game:" + paused);
	}
	
	public void OnDestroy()
	{
		// Resets time to normal speed so that destroying the button while paused does not leave
		// the game frozen.
		Time.timeScale = 1;
	}
}
