/*
 * Handles a click on one load-out portrait. An unowned unit with a catalog id opens the store on
 * its Units page. Any other locked unit ignores the click. An available unit goes to the
 * LoadOutManager's selected slot.
 */
using UnityEngine;

public class LoadOutSelectUnit : MonoBehaviour
{
    public LoadOutManager loadOutManager;

    [HideInInspector]
    public UITexture selectedIcon;

    public AssetUnit assetUnit;

    public GameObject storePrefab;

    private void OnClick()
    {
        var unitUI = GetComponent<UnitUI>();

        // This runs before the locked check, so purchasable locked units open the store. Locked
        // units that cannot be bought do nothing.
        if (!TelneRenState.Instance.squad.HasUnit(assetUnit.id) && assetUnit.catalogId != null)
        {
            OnStoreSelect();
            return;
        }

        if (unitUI.locked)
        {
            return;
        }

        loadOutManager.SetUnit(assetUnit);
        if (selectedIcon != null)
        {
            selectedIcon.gameObject.SetActive(true);
        }
    }

    private void OnStoreSelect()
    {
        GA.API.Design.NewEvent("unit_library:button:store");

        // The store is created at z -600 under "Anchor", which puts it in front of the load-out
        // UI.
        GameObject anchor = GameObject.Find("UI Root (2D)/Camera/Anchor");
        GameObject go = NGUITools.AddChild(anchor, storePrefab);
        go.name = "Store";
        go.transform.localPosition = new Vector3(0, 0, -600);

        TelneRen.Store.StoreUI store = go.GetComponent<TelneRen.Store.StoreUI>();
        store.UpdatePanel("Units", true);
    }
}
