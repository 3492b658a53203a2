/*
 * Completes a purchase at once without any payment step, handing the store UI a made-up result of
 * 20 "unit" entries for the chosen item's id plus two "chapter" entries.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

using TelneRen.Backend.VO;
using TelneRen.Store;

namespace TelneRen.Backend {
  public class DebugPurchaseFlow : MonoBehaviour, IPurchaseFlow {
    public void InitiatePurchaseFlow(ItemConfig item, string currencyType, StoreUI storeUI) {
      List<RedeemedItem> items = new List<RedeemedItem>();

      for (int i = 0; i < 20; ++i) {
        items.Add(new RedeemedItem(i, "unit", item.id, 1));
      }
      items.Add(new RedeemedItem(2, "chapter", "0000020001", 1));
      items.Add(new RedeemedItem(1, "chapter", "0000020001", 1));

      PurchasedItem purchaseItem = new PurchasedItem();
      purchaseItem.items = items;

      storeUI.CompletePurchase(item, purchaseItem);
    }
  }
}
