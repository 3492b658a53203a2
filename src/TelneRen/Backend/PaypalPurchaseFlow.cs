using UnityEngine;
using LitJson;

using TelneRen.Store;
using TelneRen.Backend.VO;

namespace TelneRen.Backend {
  /// <summary>
  /// Stays alive between the start and the page's callback, so the item and store UI are kept in
  /// fields.
  /// </summary>
  public class PaypalPurchaseFlow : MonoBehaviour, IPurchaseFlow {
    private ItemConfig item; 
    private StoreUI storeUI;

    public void InitiatePurchaseFlow(ItemConfig item, string currencyType, StoreUI storeUI) {
      this.item = item;
      this.storeUI = storeUI;
      
      // Send a message to GA of purchasing flow start
      GA.API.Design.NewEvent("store:purchase_flow:paypal:start");
      
      PaypalPurchase paypalPurchase = new PaypalPurchase(item.id, currencyType);
      // The error argument is not checked, and redirect is used directly.
      DataService.Instance.PaypalPurchase(paypalPurchase, delegate(GenericError error, Redirect redirect) {
        // The hosting web page opens PayPal and later calls CompletePurchaseFlow or
        // DisplayPauseMenu on this object.
        Application.ExternalCall("StartPayPal", redirect.redirectUrl);
      });
    }
    
    private void DisplayPauseMenu(string data) {
      GameObject messageBox = NGUITools.AddChild(storeUI.gameObject, storeUI.messageBoxPrefab);
      // 50 units in front of the store UI on z, so the box draws on top.
      messageBox.transform.localPosition = new Vector3(0f, 0f, storeUI.gameObject.transform.localPosition.z - 50);
      
      MessageBoxUI confirm = messageBox.GetComponent<MessageBoxUI>();
      confirm.Configure(storeUI.gameObject, string.Empty, "Let us know when you're back", "Game Paused", "I'm back!",
          "cancel", MessageBoxUI.MessageBoxType.notification);
    }
    
    // This method is called by the web site
    private void CompletePurchaseFlow(string data) {
      PaypalPurchaseComplete paypalComplete = JsonMapper.ToObject<PaypalPurchaseComplete>(data);
      // A missing payerId means the payer did not approve the payment, so the purchase is
      // cancelled rather than failed.
      if (paypalComplete.payerId == null) {
        // Send a message to GA of purchasing flow fail
        GA.API.Design.NewEvent("store:purchase_flow:paypal:failure");
      
        // Failure. For example, something bad happened with the paypal code
        storeUI.CancelPurchase(item);
      } else {
        // Send a message to GA of purchasing flow success
        GA.API.Design.NewEvent("store:purchase_flow:paypal:success");
      
        DataService.Instance.PaypalComplete(paypalComplete, delegate(GenericError error, PurchasedItem purchasedItem) {
          if (error == null) {
            storeUI.CompletePurchase(item, purchasedItem);
          } else {
            storeUI.FailPurchase(item, error.message);
          }
        });    
      }
      // Runs at once, while the server callback may still be pending. The callback uses the
      // captured item and storeUI.
      this.Destroy();
    }     
  }
}
