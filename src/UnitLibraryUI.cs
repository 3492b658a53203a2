/*
 * Builds the unit library screen. Start adds one UnitUI entry per unit from TelneRenAsset, locked
 * unless the squad owns it. It attaches a UnitLibraryBuyUI to the Sale child of each unowned unit
 * that has a catalog id. OnStoreSelect receives the button messages and opens a store panel under
 * storeAnchor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TelneRen.Backend.VO;

using UnityEngine;

public class UnitLibraryUI : MonoBehaviour
{
    public UIDraggablePanel contentsPanel;
    public GameObject unitPrefab;
    public GameObject unitTable;
    public GameObject storePrefab;
    public GameObject storeAnchor;

	public Material blah;
	public Shader blah2;

    public Dictionary<string, GameObject> prefabCache;

	void Start()
	{
        GA.API.Design.NewEvent("screen:unitlibrary");

        // Create unit entries
        TelneRenState squadState = TelneRenState.Instance;

        // Add all units from database to unit library and store
        foreach (AssetUnit unit in TelneRenAsset.GetUnits().units)
        {
            // E.g. an unowned promotional unit is skipped, an owned one is shown unlocked, and an
            // unowned regular unit is shown locked.
            if (!unit.promotional || squadState.squad.HasUnit(unit.id))
            {
                bool locked = !squadState.squad.HasUnit(unit.id);
                GameObject unitUI = AddUnitLibraryItem(unit, locked);

                // Only add store purchasing UI for locked units that are purchasable
                if (!TelneRenState.Instance.squad.HasUnit(unit.id) && unit.catalogId != null)
                {   
                    GameObject saleObject = unitUI.transform.Find("Sale").gameObject;
                    saleObject.AddComponent<UnitLibraryBuyUI>().Configure(base.gameObject, unitUI, unit.id);
                }
            }
        }

        // Asks the UIGrid to lay out all the entries added above.
        unitTable.GetComponent<UIGrid>().repositionNow = true;
	}

    private GameObject AddUnitLibraryItem(AssetUnit unit, bool locked)
    {
        GameObject unitUI = NGUITools.AddChild(unitTable, unitPrefab);
        unitUI.GetComponent<UnitUI>().Configure(unit, locked);
        // Each entry forwards drags to contentsPanel, so the list scrolls when an entry is
        // dragged.
        unitUI.AddComponent<UIDragPanelContents>().draggablePanel = contentsPanel;
        return unitUI;
    }

    public void GoToLevelSelect()
    {
        GA.API.Design.NewEvent("unit_library:button:level_select");
        StartCoroutine(GotoScene("LevelSelect"));
    }

    private IEnumerator GotoScene(string sceneName)
    {
        // Priority stays high only while waiting for the scene to become loadable.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        while (!Application.CanStreamedLevelBeLoaded(sceneName))
        {
            yield return null;
        }
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        Application.LoadLevel(sceneName);
    }

    void OnStoreSelect(GameObject button)
    {
        // Instantiate store prefab
        GameObject storeGameObject = NGUITools.AddChild(storeAnchor, storePrefab);
        storeGameObject.name = "Store";
		storeGameObject.transform.localPosition = new Vector3(0f, 0f, -200f);
        TelneRen.Store.StoreUI store = storeGameObject.GetComponent<TelneRen.Store.StoreUI>();

        // Buttons whose name contains "Unit" open the Units panel with true, and any other button
        // opens it with false.
        if (button.name.Contains("Unit"))
        {
            GA.API.Design.NewEvent("unit_library:button:buy_unit");
            store.UpdatePanel("Units", true);
        }
        else
        {
            GA.API.Design.NewEvent("unit_library:button:store");
            store.UpdatePanel("Units", false);
        }
    }
}
