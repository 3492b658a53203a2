using UnityEngine;

using TelneRen.Store;
using TelneRen.Backend.VO;

namespace TelneRen.Backend {
  /*
    Always lets user choose how they want to pay for item.
  */
  public class ChoosePaymentMethodFlow : MonoBehaviour, IPurchaseFlow {
    /// <summary>
    /// Initiate the purchase flow by showing the payment method chooser.
    /// </summary>
    public void InitiatePurchaseFlow(ItemConfig item, string currencyType, StoreUI storeUI) {
        // z = -250 places the chooser in front of the store UI.
        GameObject choosePaymentMethodUI = NGUITools.AddChild(storeUI.gameObject, storeUI.choosePaymentMethodPrefab);
        choosePaymentMethodUI.transform.localPosition = new Vector3(0f, 0f, -250f);
        
        ChoosePaymentMethodUI chUI =  choosePaymentMethodUI.GetComponent<ChoosePaymentMethodUI>();
        chUI.Configure(item, currencyType, storeUI);
        
        // This flow only opens the chooser and hands off to it, so it removes itself straight
        // away.
        this.Destroy();
    }
  }
}
