/*
 * Sits on the sale marker of a locked unit entry and watches for purchases of that unit. Configure
 * stores the entry and unit id, shows all of this object's children and subscribes to
 * ItemsPurchasedEvent. In the UnitLibrary scene it also adds an OnStoreSelect button message to
 * the entry. When a matching unit item arrives, the entry is unlocked, the Sale object is hidden,
 * the entry's button message is removed and this component is destroyed.
 */
using UnityEngine;

public class UnitLibraryBuyUI : MonoBehaviour {
    public UILabel percentage;

    private string catalogId;
    private GameObject parent;
    private UITexture texture;
    private UIButtonMessage message;
    private int unitId;

    void Start()
    {
    }

    void Destroy()
    {
        texture.Destroy();
        message.Destroy();
                        
        EventManager.Instance.RemoveListener<ItemsPurchasedEvent>(OnItemsPurchased);   
    }

    void OnClick()
    {
        GA.API.Design.NewEvent("library:button:" + unitId + ":locked");
    }

    public void Configure(GameObject window, GameObject parent, int unitId)
    {
        this.parent = parent;
        this.unitId = unitId;

        // Outside the UnitLibrary scene no button message is added, so clicking the entry does not
        // open the store there.
        if (Application.loadedLevelName == "UnitLibrary")
        {
            this.message = parent.gameObject.AddComponent<UIButtonMessage>();
            message.target = window;
            message.functionName = "OnStoreSelect";
        }

        foreach (Transform child in base.transform)
        {
            child.gameObject.SetActive(true);
        }

        EventManager.Instance.AddListener<ItemsPurchasedEvent>(OnItemsPurchased);
    }

    private void OnItemsPurchased(ItemsPurchasedEvent evt)
    {
        foreach (TelneRen.Backend.VO.RedeemedItem item in evt.items)
        {
            if (item.itemType == "unit" && item.itemID == unitId && parent != null)
            {
                UnitUI unitUI = parent.GetComponent<UnitUI>();

                if (unitUI)
                {
                    unitUI.locked = false;
                    base.transform.parent.Find("Sale").gameObject.SetActive(false);

                    // do not allow store opening when purchasing the unit
                    parent.GetComponent<UIButtonMessage>().Destroy();

                    Destroy(this);
                }
            }
        }
    }
}
