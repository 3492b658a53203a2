/*
 * Shows an item's price in a given currency and, on click, asks a parent to start the purchase.
 */
using UnityEngine;

namespace TelneRen.Store
{
	public class BuyButtonUI : MonoBehaviour
	{
		public ItemConfig item;
		public string currencyType;
	
		public void Configure(ItemConfig item, string currencyType)
		{
			this.item = item;
			this.currencyType = currencyType;

			// Writes the price to the first UILabel under this object; the true argument includes
			// inactive ones.
			GetComponentsInChildren<UILabel>(true)[0].text =
			    PriceTier.FromInt(item.priceTier).Formatted(currencyType);
		}

		private void OnClick()
		{
#warning Design event {store, button:purchase, Store, 0}
			GA.API.Design.NewEvent("store:button:purchase:" + item.id);

			// Passes this component so the receiver can read item and currencyType.
			SendMessageUpwards("InitiatePurchase", this);
		}
	}
}
