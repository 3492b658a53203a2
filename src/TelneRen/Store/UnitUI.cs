/*
 * Unit cell. After the base setup, it casts the item to UnitConfig and shows the Charity Button
 * only when hasCharity is set.
 */
using UnityEngine;

namespace TelneRen.Store
{
    public class UnitUI : ItemUI
    {
        public override void Configure(ItemConfig data, bool availableForPurchase)
        {
            base.Configure(data, availableForPurchase);
            Configure((UnitConfig)data);
        }

        private void Configure(UnitConfig data)
        {
            transform.Find("Charity Button").gameObject.SetActive(data.hasCharity);
        }
    }
}
