using UnityEngine;
using LitJson;

using TelneRen.Backend.VO;
using TelneRen.Store;

namespace TelneRen.Backend {
  public class StripePurchaseFlow : MonoBehaviour, IPurchaseFlow {
    private ItemConfig item;
    private StoreUI storeUI;

    public void InitiatePurchaseFlow(ItemConfig item, string currencyType, StoreUI storeUI) {
      this.item = item;
      this.storeUI = storeUI;
      
      // Send a message to GA of purchasing flow start
      GA.API.Design.NewEvent("store:purchase_flow:stripe:start");
      
      // Open the popup window to buy the item
      Application.ExternalCall ("StartStripe",
        item.name,   
        PriceTier.FromInt (item.priceTier).currency ["usd"]);
    }
    
    /// <summary>
    /// Called by the hosting page when the user closes the payment popup.
    /// </summary>
    private void CancelPurchaseFlow(string ignore) {
      Debug.Log("Canceling purchase flow");
      
      // Send a message to GA of purchasing flow cancel
      GA.API.Design.NewEvent("store:purchase_flow:stripe:cancel");      
      
      storeUI.CancelPurchase(item);
      this.Destroy();
    }
    
    // This method is called by the web site
    private void CompletePurchaseFlow(string data) {
      StripePurchaseToken purchaseToken = JsonMapper.ToObject<StripePurchaseToken>(data);
      // Without a token ID nothing is sent to the server, yet the flow still destroys itself.
      if (purchaseToken != null && purchaseToken.id != null) {
        // Tells the server which item the token pays for.
        purchaseToken.item = item.id;
        DataService.Instance.StripeComplete(purchaseToken, delegate(GenericError error, PurchasedItem purchasedItem) {
          if (error == null) {
            // Send a message to GA of purchasing flow success
            GA.API.Design.NewEvent("store:purchase_flow:stripe:success");
          
            storeUI.CompletePurchase(item, purchasedItem);
          } else {
            // Send a message to GA of purchasing flow failure
            GA.API.Design.NewEvent("store:purchase_flow:stripe:failure");
          
            storeUI.FailPurchase(item, error.message);
          }
        });
      }
      // Runs before the asynchronous completion callback fires.
      this.Destroy();
    }        
  }
}
