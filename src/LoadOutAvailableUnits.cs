/*
 * Fills the load-out grid with one portrait per unit the player may see. Each portrait gets a
 * LoadOutSelectUnit that forwards clicks to the LoadOutManager on the same object. Unowned units
 * with a catalog id also get a buy button. A purchase event destroys the portraits and rebuilds
 * them, so newly owned units unlock. The panel background is resized to fit the number of rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LoadOutAvailableUnits : MonoBehaviour
{
    private LoadOutManager loadOutManager;

    private List<AssetUnit> allUnits = new List<AssetUnit>();

    public GameObject slotTable;

    public GameObject unitPrefab;

    public Transform selectPanelBackground;

    public float oneRowHeight;
    public float twoRowsHeight;
    public float threeRowsHeight;
    public float extraRow;

    public GameObject storePrefab;

    private List<GameObject> unitPortraits;

    private TelneRenState state;


    // Use this for initialization
    void Awake()
    {
        // This subscription is paired with the removal in OnDestroy.
        EventManager.Instance.AddListener<ItemsPurchasedEvent>(RefreshSelectionPanel);
        state = TelneRenState.Instance;
        loadOutManager = GetComponent<LoadOutManager>();
        // Loaded once in Awake. Refreshes reuse this list and only re-check ownership.
        allUnits = TelneRenAsset.GetUnits().units;
        unitPortraits = new List<GameObject>();

        SetUpPortraits();

        
}

    void OnDestroy()
    {
        EventManager.Instance.RemoveListener<ItemsPurchasedEvent>(RefreshSelectionPanel);
    }

    public void RefreshSelectionPanel(ItemsPurchasedEvent evt)
    {
        foreach(GameObject go in unitPortraits)
        {
            go.Destroy();
        }

        SetUpPortraits();

        // Asks the NGUI grid to lay out the rebuilt children again.
        slotTable.GetComponent<UIGrid>().repositionNow = true;
    }

    // Rebuilt after purchases so bought units unlock
    private void SetUpPortraits()
    {
        var count = 0;
        foreach (var unit in allUnits)
        {
            // Promotional units appear only once owned. Ordinary units always appear, locked until
            // owned.
            if (!unit.promotional || state.squad.HasUnit(unit.id))
            {
                var unitObject = NGUITools.AddChild(
                slotTable,
                unitPrefab
                );

                // from {state.squad.HasUnit(unit.id)} == false
                var locked = !(state.squad.HasUnit(unit.id)); 

                var unitScript = unitObject.GetComponent<UnitUI>();
                unitScript.Configure(unit, locked);

                var selector = unitObject.AddComponent<LoadOutSelectUnit>();
                selector.loadOutManager = loadOutManager;
                selector.assetUnit = unit;
                selector.storePrefab = storePrefab;

                // The child named "Sale" must exist in unitPrefab.
                if (!TelneRenState.Instance.squad.HasUnit(unit.id) && unit.catalogId != null)
                {
                    var transform = unitObject.transform.Find("Sale");
                    var saleButton = transform.gameObject.AddComponent<UnitLibraryBuyUI>();
                    saleButton.Configure(gameObject, unitObject, unit.id);
                }
                unitPortraits.Add(unitObject);
                count++;
            }
        }

        var heightScale = 0f;

        // Integer division puts five portraits in a row. Counts 5, 6 and 11 add 0, 1 and 2 extra
        // rows. A count of 0 gives (-1)/5 = 0.
        heightScale = oneRowHeight + extraRow * ((count - 1) / 5);

        var  panelScale = selectPanelBackground.localScale;
        panelScale.y = heightScale;
        selectPanelBackground.localScale = panelScale;
    }
}
