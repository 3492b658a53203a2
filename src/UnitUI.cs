/*
 * Binds a unit entry's visuals to plain properties. The name, type icon sprite and portrait read
 * and write their widgets directly, and locked mirrors whether lockedOverlay is active. Configure
 * copies these values from an AssetUnit and defaults to unlocked.
 */
using UnityEngine;

public class UnitUI : MonoBehaviour
{
    public UISprite background;
    public GameObject lockedOverlay;
    public UILabel unitNameLabel;
    public UITexture unitProfilePic;
    public UISprite unitTypeIcon;

    /// <summary>
    /// No separate field backs locked; the overlay's active state is the only record of it.
    /// </summary>
    [HideInInspector]
    public bool locked { get { return lockedOverlay.activeSelf; } set { lockedOverlay.SetActive(value); } }

    [HideInInspector]
    public string unitName { get { return unitNameLabel.text; } set { unitNameLabel.text = value; } }

    [HideInInspector]
    public string unitType { get { return unitTypeIcon.spriteName; } set { unitTypeIcon.spriteName = value; } }

    [HideInInspector]
    public Texture profilePic { get { return unitProfilePic.mainTexture; } set { unitProfilePic.mainTexture = value; } }

    void Start()
    {
    }

    public void Configure(AssetUnit unit)
    {
        Configure(unit, false);
    }

    public void Configure(AssetUnit unit, bool locked)
    {
        this.unitName = unit.displayName;
        this.unitType = unit.type;
        this.profilePic = unit.portraitTexture;
        this.locked = locked;
    }
}
