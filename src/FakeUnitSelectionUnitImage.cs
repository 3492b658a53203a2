/*
 * Drives one unit card's visuals through setters that the library calls after cloning: name, type
 * icon sprite, portrait texture, a locked tint and an optional unavailable overlay.
 */
using UnityEngine;

public class FakeUnitSelectionUnitImage : MonoBehaviour
{
	public UISprite BG;
	
	public GameObject darkOverlay;
	public UILabel darkOverlayText;
	public UILabel darkOverlayDescription;
	
	public GameObject lockedIcon;
	
	public UILabel unitName;
	public UITexture unitProfilePic;
	public UISprite unitTypeIcon;
	
	private Color32 lockedTintColor = new Color32(165,228,249,255);
	private Color32 textLockedTintColor = new Color32(33,136,201,255);
	
	void Start ()
	{
		
	}
	
	public void SetName (string name)
	{
		unitName.text = name;
	}
	
	/// <summary>
	/// Locked tints the background, type icon and portrait with one colour and the name with
	/// another; unlocked puts all four back to white, so a second call undoes an earlier lock.
	/// </summary>
	public void SetLocked (bool locked)
	{
		if(locked)
		{
			lockedIcon.SetActive(true);
			BG.color = lockedTintColor;
			unitName.color = textLockedTintColor;
			unitTypeIcon.color = lockedTintColor;
			unitProfilePic.color = lockedTintColor;
		}
		else
		{
			lockedIcon.SetActive(false);
			BG.color = Color.white;
			unitName.color = Color.white;
			unitTypeIcon.color = Color.white;
			unitProfilePic.color = Color.white;
		}
	}

	public void SetProfilePic (Texture t)
	{
		unitProfilePic.mainTexture = t;
	}

	public void SetUnitType (string spriteName)
	{
		unitTypeIcon.spriteName = spriteName;
	}
	
		public void Unavailable (string unavailableMessage, string unavailableDescription)
	{
		darkOverlay.SetActive(true);
		darkOverlayText.text = unavailableMessage;
		darkOverlayDescription.text = unavailableDescription;
		
		// Clears the name, so a SetName called after this would bring it back; the library calls
		// SetName first.
		unitName.text = "";
	}
}
