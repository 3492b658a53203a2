using UnityEngine;

/// <summary>
/// Shows or hides the highlight sprite of a button.
/// </summary>

public class UIButtonHighlight : MonoBehaviour
{
	public UISprite Sprite;

    /// <summary>
    /// Toggles the highlight by activating or deactivating its sprite object.
    /// </summary>
    public void Display(bool visible)
    {
        Sprite.gameObject.SetActive(visible);
    }
}
