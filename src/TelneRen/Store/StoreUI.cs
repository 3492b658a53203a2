/*
 * Runs the in-game store screen. Start loads the local catalog and registers a main menu plus
 * three buy panels, keyed by the names of the buttons that open them. It then asks the backend
 * which items are for sale and at what price tier, and only after that shows the main menu. The
 * public FailPurchase, CancelPurchase, CompletePurchase and restore methods show the outcome and
 * hide the processing panel. Closing a result popup re-fetches availability and rebuilds the open
 * grid. Until the first fetch succeeds, panel requests made from outside wait on the initializing
 * flag.
 */
using LitJson;
using TelneRen.Backend;
using TelneRen.Backend.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Event sent through EventManager when a purchase completes, carrying the items from the purchase
/// result.
/// </summary>
public struct ItemsPurchasedEvent
{
    public List<RedeemedItem> items;

    public ItemsPurchasedEvent(List<RedeemedItem> items)
    {
        this.items = items;
    }
}

namespace TelneRen.Store
{
    public class StoreUI : MonoBehaviour
    {
        //Avoid Unity deserializing Catalog's List<PackageConfig> items and overwriting the 
        //data read from Json
        [NonSerialized]
        public Catalog catalog;

        public UIPanel mainMenuPanel;
        public UIPanel buyPanel;
        public UIPanel processingPanel;

        public UILabel headingLabel;
        public GameObject unitPrefab;
        public GameObject chapterPrefab;
        public GameObject packagePrefab;

        public GameObject scrollbar;
        public GameObject storeButton;
        public GameObject completePrefab;
        public GameObject messageBoxPrefab;

        //MainWindow Individual Buttons
        public GameObject chaptersButton;
        public GameObject unitsButton;
        public GameObject buyAllButton;
        public GameObject restoreButton;
        public GameObject choosePaymentMethodPrefab;

        /// <summary>
        /// Panel configs keyed by name. OnMainMenuClick looks them up by the clicked button's
        /// GameObject name.
        /// </summary>
        private Dictionary<string, PanelConfig> panels = new Dictionary<string,PanelConfig>();
        private TelneRenState state;
        private PanelConfig currentPanelConfig;
        private List<string> availableItems;
        /// <summary>
        /// Stays true until the first successful catalog fetch; WaitToUpdateConfig holds panel
        /// requests until then.
        /// </summary>
        private bool initializing = true;
        private bool lockedView = false; //Locks the store in the passed screen
        /// <summary>
        /// Full-screen state at Start. A purchase leaves full screen in the web player, and OnClose
        /// restores it only if this was true.
        /// </summary>
        private bool wasFullScreen;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            GA.API.Design.NewEvent("screen:store");
            state = TelneRenState.Instance;
            wasFullScreen = Screen.fullScreen;

            // The label's existing text is used as the format string, so a {0} in it receives the
            // account's username.
            UILabel loginLabel = GameObject.Find("Header/Logged in as...").GetComponent<UILabel>();
            loginLabel.text = string.Format(loginLabel.text, state.account.username);

            //Load catalog
            this.catalog = JsonMapper.ToObject<Catalog>(TelneRenCache.Load<TextAsset>("Json/catalog").text);

            // These keys must match the main-menu button names. The main menu has no grid config,
            // so UpdatePanel shows it without touching a BuyPanelUI. The three buy panels all
            // share buyPanel but differ in prefab, columns and padding.
            panels.Add("Store Button", new PanelConfig(heading: "TelneRen Shop",
                                                panel: mainMenuPanel,
                                                gridConfig: null,
                                                items:null,
                                                showStoreButton: false,
                                                showScrollbar: false));
            // OfType<ItemConfig> turns each typed catalog list into the List<ItemConfig> the grid
            // takes.
            panels.Add("Chapters", new PanelConfig(heading: "Buy Chapters",
                                                panel: buyPanel,
                                                gridConfig: new GridConfig(chapterPrefab, 1, 10f),
                                                items: catalog.chapters.OfType<ItemConfig>().ToList(),
                                                showStoreButton: true,
                                                showScrollbar: true));
            panels.Add("Units", new PanelConfig(heading: "Buy Units",
                                                panel: buyPanel,
                                                gridConfig: new GridConfig(unitPrefab, 2, 20f),
                                                items: catalog.units.OfType<ItemConfig>().ToList(),
                                                showStoreButton: true,
                                                showScrollbar: true));
            panels.Add("Buy All", new PanelConfig(heading: "Buy All",
                                                panel: buyPanel,
                                                gridConfig: new GridConfig(packagePrefab, 1, 20f),
                                                items: catalog.packages.OfType<ItemConfig>().ToList(),
                                                showStoreButton: true,
                                                showScrollbar: false));

            // Everything in this callback runs only when the backend fetch succeeds. On failure,
            // initializing stays true and the main menu is not shown from here.
            UpdateCatalogItemAvailability(callback: () =>
            {
                // The Buy All button depends only on the first package, and First throws if the
                // catalog has no packages.
                ItemConfig buyAll = catalog.packages.First();
                NGUITools.SetActive(buyAllButton, availableItems.Contains(buyAll.id));

                bool hasChapters = false;
                foreach (ItemConfig item in catalog.chapters)
                {
                    if (availableItems.Contains(item.id))
                    {
                        hasChapters = true;
                        break;
                    }
                }
                // With no chapter available, the button stays visible but is relabelled, greyed
                // out and disabled. The units button below works the same way.
                if (!hasChapters)
                {
                    chaptersButton.GetComponentsInChildren<UILabel>(true)[0].text = "More Coming Soon!";
                    chaptersButton.GetComponentsInChildren<UILabel>(true)[0].color = Color.grey;
                    chaptersButton.GetComponent<UIImageButton>().isEnabled = false;
                }

                bool hasUnits = false;
                foreach (ItemConfig item in catalog.units)
                {
                    if (availableItems.Contains(item.id))
                    {
                        hasUnits = true;
                        break;
                    }
                }
                if (!hasUnits)
                {
                    unitsButton.GetComponentsInChildren<UILabel>(true)[0].text = "More Coming Soon!";
                    unitsButton.GetComponentsInChildren<UILabel>(true)[0].color = Color.grey;
                    unitsButton.GetComponent<UIImageButton>().isEnabled = false;
                }

                UpdatePanel(panels["Store Button"]);
                initializing = false;
            });
        }

        /// <summary>
        /// StartCoroutine runs the first step at once, so the processing panel's active state
        /// changes immediately; the coroutine then yields one frame. The parameter hides the state
        /// field.
        /// </summary>
        public System.Collections.IEnumerator ActivateProgressWindow(bool state)
        {
            NGUITools.SetActive(processingPanel.gameObject, state);
            yield return null;
        }

        /// <summary>
        /// Shows the processing panel and fetches the backend catalog. On success it stores the
        /// available ids, copies backend price tiers onto local items and runs callback. On error
        /// it hides the panel, shows a notification whose close goes to OnClose, and never runs
        /// callback.
        /// </summary>
        private void UpdateCatalogItemAvailability(System.Action callback)
        {
            StartCoroutine(ActivateProgressWindow(true));
            // The lambda's catalogsAvailable parameter is the backend reply, distinct from this.catalog.
            DataService.Instance.GetCatalog((error, catalogsAvailable) =>
            {
                if (error != null)
                {
                    StartCoroutine(ActivateProgressWindow(false));
                    GameObject messageBoxObj = NGUITools.AddChild(gameObject, messageBoxPrefab);
                    // Puts the message box 50 units below this object's local z.
                    messageBoxObj.transform.localPosition = new Vector3(0f, 0f, gameObject.transform.localPosition.z - 50f);
                    messageBoxObj.GetComponent<MessageBoxUI>().Configure(gameObject, "OnClose", "There was a problem downloading the catalog, please try again in a few minutes.", string.Empty, "ok", "cancel", MessageBoxUI.MessageBoxType.notification);
                    return;
                }

                availableItems = catalogsAvailable.available;
                UpdatePriceTier(catalogsAvailable.catalogs, this.catalog.chapters.OfType<ItemConfig>());
                UpdatePriceTier(catalogsAvailable.catalogs, this.catalog.units.OfType<ItemConfig>());
                UpdatePriceTier(catalogsAvailable.catalogs, this.catalog.packages.OfType<ItemConfig>());
                StartCoroutine(ActivateProgressWindow(false));
                callback();
            });
        }

        private void UpdatePriceTier(List<Backend.VO.Catalog> catalogs, IEnumerable<ItemConfig> itemList)
        {
            foreach (ItemConfig item in itemList)
            {
                // Matches by id. An item with no backend entry keeps its current tier, e.g. the
                // JSON value or the default of 1.
                var returnedItem = catalogs.FirstOrDefault(c => c.catalogID == item.id);
                if (returnedItem != null)
                {
                    item.priceTier = returnedItem.tierID;
                }
            }
        }

        private System.Collections.IEnumerator WaitToUpdateConfig(string configName)
        {
            // Polls once per frame, so a request made before the first fetch finishes is applied
            // right after it succeeds.
            while (initializing)
                yield return null;
            UpdatePanel(panels[configName]);
        }

        /// <summary>
        /// Entry point for code outside the store. The lock flag is stored now and used by the next
        /// panel shown other than the main menu.
        /// </summary>
        public void UpdatePanel(string configName, bool lockedView)
        {
            this.lockedView = lockedView;
            StartCoroutine(WaitToUpdateConfig(configName));
        }

        public void UpdatePanel(PanelConfig config)
		{
            //Dectivate the old panel
            if (currentPanelConfig != null)
            {
                // The buy panels share one UIPanel, so switching between them turns it off and
                // straight back on.
                NGUITools.SetActive(currentPanelConfig.panel.gameObject, false);
            }

            NGUITools.SetActive(config.panel.gameObject, true);
            // For buy panels, the store button shows only when the view is not locked, and the
            // lock is then cleared so it affects only one panel change. E.g. UpdatePanel("Units",
            // true) hides the button, and the next panel shown afterwards gets it back.
            if (config != panels["Store Button"])
            {
                config.showStoreButton = !lockedView;
                lockedView = false;
            }
            UpdateHeading(config.heading, config.showStoreButton);

            NGUITools.SetActive(scrollbar, config.showScrollbar);

            if (config.gridConfig != null)
            {
                // Rebuilds the grid from the panel's items, keeping only those the backend lists
                // as available.
                config.panel.GetComponent<BuyPanelUI>().Configure(config.gridConfig, config.items, availableItems);
            }
            currentPanelConfig = config;
        }

        private void UpdateHeading(string headingText, bool showStoreButton)
        {
            storeButton.SetActive(showStoreButton);
            headingLabel.text = headingText;
        }

        private void InitiatePurchase(BuyButtonUI buyButton)
        {
            // In the web player, a full-screen session leaves full screen before the purchase flow
            // starts.
            if (wasFullScreen && Application.isWebPlayer)
            {
                TelneRenSettings.ToggleFullScreen(false);
            }

            StartCoroutine(ActivateProgressWindow(true));
            ItemConfig item = buyButton.item;
            string currencyType = buyButton.currencyType;

            // The purchase flow is added as a component on this object and is handed this StoreUI
            // along with the item and currency.
            IPurchaseFlow purchaseFlow = gameObject.AddComponent<DebugPurchaseFlow>();

            GA.API.Design.NewEvent("store:purchase:start:" + item.id);
            purchaseFlow.InitiatePurchaseFlow(item, currencyType, this);
        }

        public void FailPurchase(ItemConfig item, string errorMessage)
        {
            GA.API.Design.NewEvent("store:purchase:fail:" + item.id);
            // The box closes through OnCompleteClose, so dismissing it re-fetches availability and
            // rebuilds the open grid.
            GameObject messageBoxObj = NGUITools.AddChild(gameObject, messageBoxPrefab);
            messageBoxObj.transform.localPosition = new Vector3(0f, 0f, gameObject.transform.localPosition.z - 50f);
            messageBoxObj.GetComponent<MessageBoxUI>().Configure(
                gameObject, "OnCompleteClose",
                "There was a problem completing the purchase: " + errorMessage, 
                string.Empty, "ok", "cancel", 
                MessageBoxUI.MessageBoxType.notification
            );

            StartCoroutine(ActivateProgressWindow(false));
        }

        public void CancelPurchase(ItemConfig item)
        {
            // Only logs the cancellation and hides the processing panel; no popup is shown.
            GA.API.Design.NewEvent("store:purchase:cancel:" + item.id);
            StartCoroutine(ActivateProgressWindow(false));
        }

        public void CompletePurchase(ItemConfig item, PurchasedItem purchasedItem)
        {
            // Revenue is sent to analytics in whole cents: the usd price times 100, truncated to
            // int, e.g. 2.5 becomes 250. An unknown tier or a missing usd price throws before
            // anything else runs.
            GA.API.Business.NewEvent("store:purchase:complete:" + item.id, "USD", 
                (int)(PriceTier.FromInt(item.priceTier).currency["usd"] * 100));
            GameObject completeObj = NGUITools.AddChild(gameObject, completePrefab);
            // This object is the popup's parent, so closing the popup sends OnCompleteClose here.
            completeObj.GetComponent<CompleteUI>().Configure(gameObject, item);
            EventManager.Instance.SendEvent(new ItemsPurchasedEvent(purchasedItem.items));
            
            StartCoroutine(ActivateProgressWindow(false));
        }

        /// <summary>
        /// As with FailPurchase, the notification closes through OnCompleteClose and so refreshes
        /// availability.
        /// </summary>
        public void RestoreSuccess()
        {
            GA.API.Design.NewEvent("store:restore:success");
            GameObject messageBoxObj = NGUITools.AddChild(gameObject, messageBoxPrefab);
            messageBoxObj.transform.localPosition = new Vector3(0f, 0f, gameObject.transform.localPosition.z - 50f);
            messageBoxObj.GetComponent<MessageBoxUI>().Configure(
                gameObject, "OnCompleteClose",
                "Purchases successfully restored", string.Empty, "ok", "cancel",
                MessageBoxUI.MessageBoxType.notification
            );

            StartCoroutine(ActivateProgressWindow(false));
        }

        public void RestoreFailed(string errorMessage)
        {
            GA.API.Design.NewEvent("store:restore:fail");
            GameObject messageBoxObj = NGUITools.AddChild(gameObject, messageBoxPrefab);
            messageBoxObj.transform.localPosition = new Vector3(0f, 0f, gameObject.transform.localPosition.z - 50f);
            messageBoxObj.GetComponent<MessageBoxUI>().Configure(
                gameObject, "OnCompleteClose", 
                "There was a problem restoring purchases: " + errorMessage,
                string.Empty, "ok", "cancel",
                MessageBoxUI.MessageBoxType.notification
            );

            StartCoroutine(ActivateProgressWindow(false));
        }

        private void OnMainMenuClick(GameObject button)
        {
            GA.API.Design.NewEvent("store:button:" + button.name);
            // A button with no matching panel key only records the analytics event.
            if (panels.ContainsKey(button.name))
            {
                UpdatePanel(panels[button.name]);
            }
        }

        private void OnClose(GameObject button)
        {
            GA.API.Design.NewEvent("store:button:close");
            if (wasFullScreen && Application.isWebPlayer)
            {
                TelneRenSettings.ToggleFullScreen(true);
            }
            // When the store was opened in the GameEnd scene, closing it loads LevelSelect instead
            // of just destroying the store object.
            if (Application.loadedLevelName == "GameEnd")
            {
                Application.LoadLevel("LevelSelect");
            }
            else
            {
                NGUITools.Destroy(this.gameObject);
            }
        }

        private void OnCompleteClose()
        {
            // Runs after a result popup closes. It re-fetches availability, then rebuilds the
            // current panel's grid with the new list. Panels without a BuyPanelUI are left alone.
            UpdateCatalogItemAvailability(callback: () =>
            {
                if (currentPanelConfig != null && currentPanelConfig.panel)
                {
                    BuyPanelUI buyPanel = currentPanelConfig.panel.GetComponent<BuyPanelUI>();
                    if (buyPanel)
                    {
                        buyPanel.RefreshGrid(availableItems);
                    }
                }
            });
        }
    }
}
