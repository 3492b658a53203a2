/*
 * Popup that lets the player pick Stripe or PayPal for an item. Configure must run first to store
 * the item, currency and owning StoreUI. A choice adds the matching purchase-flow component to the
 * StoreUI's GameObject, starts it and destroys this popup. Closing instead destroys the popup and
 * reports a cancellation to the StoreUI.
 */
using TelneRen.Backend;
using TelneRen.Store;
using UnityEngine;

public class ChoosePaymentMethodUI : MonoBehaviour
{
    private StoreUI storeUI;
    private string currencyType;
    private TelneRen.Store.ItemConfig item;

    public void Configure(ItemConfig item, string currencyType, StoreUI storeUI)
    {
        this.item = item;
        this.currencyType = currencyType;
        this.storeUI = storeUI;
    }

    public void OnStripe()
    {
        InstantiatePurchaseFlow<StripePurchaseFlow>();
        GA.API.Design.NewEvent("store:popup:choose:button:stripe");
    }

    public void OnPaypal()
    {
        InstantiatePurchaseFlow<PaypalPurchaseFlow>();
        GA.API.Design.NewEvent("store:popup:choose:button:paypal");
    }

    private void InstantiatePurchaseFlow<T>() where T : MonoBehaviour, IPurchaseFlow, new()
    {
        IPurchaseFlow purchaseFlow = storeUI.gameObject.AddComponent<T>();
        purchaseFlow.InitiatePurchaseFlow(item, currencyType, storeUI);

        gameObject.Destroy();
    }

    private void OnClose()
    {
        gameObject.Destroy();
        storeUI.CancelPurchase(item);
    }
}
