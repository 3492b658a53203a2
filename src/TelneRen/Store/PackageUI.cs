/*
 * Package cell that adds nothing beyond the base ItemUI setup.
 */
using UnityEngine;

namespace TelneRen.Store
{
    public class PackageUI : ItemUI
    {
        public override void Configure(ItemConfig data, bool availableForPurchase)
        {
            base.Configure(data, availableForPurchase);
        }
    }
}
