/*
 * Contract for starting a purchase of an item, with a currency type and store UI.
 */
using TelneRen.Backend;
using TelneRen.Store;
using UnityEngine;

namespace TelneRen.Backend{
	public interface IPurchaseFlow{
		void InitiatePurchaseFlow(ItemConfig item, string currencyType, StoreUI storeUI);
	}
}
