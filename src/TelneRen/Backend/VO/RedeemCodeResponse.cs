/*
 * Plain data classes that LitJson fills from backend replies about code redemption, catalogs,
 * purchases, authentication and test groups. JsonAlias maps each snake_case key in a reply onto
 * the matching C# field. Where ToString is present, it prints the object as JSON after a bracketed
 * type tag, which is handy in logs.
 */
using System;
using System.Collections.Generic;

using LitJson;

namespace TelneRen.Backend.VO
{
    public sealed class RedeemedItem
    {
        [JsonAlias("item_id")]
        public Int32 itemID;

        [JsonAlias("item_type")]
        public String itemType;

        /// <summary>
        /// Read from catalog_id, while Catalog below reads its own ID from the plain id key.
        /// </summary>
        [JsonAlias("catalog_id")]
        public String catalog;

        public Int32 quantity;

        public RedeemedItem ()
        {
        }

        public RedeemedItem (Int32 itemID, String itemType, String catalog, Int32 quantity)
        {
            this.itemID = itemID;
            this.itemType = itemType;
            this.catalog = catalog;
            this.quantity = quantity;
        }

        public override String ToString ()
        {
            // JsonMapper.ToJson writes the public fields, so the output lists itemID, itemType,
            // catalog and quantity.
            return "[RedeemedItem]" + JsonMapper.ToJson (this);
        }
    }

    public sealed class RedeemCodeResponse
    {
        [JsonAlias("item_name")]
        public String itemName;

        [JsonAlias("tier_id")]
        public Int32 tierID;

        public String id;

        /// <summary>
        /// Each entry has the same shape as the items in PurchasedItem, so both replies can be
        /// handled as RedeemedItem lists.
        /// </summary>
        public List<RedeemedItem> items;

        public RedeemCodeResponse ()
        {
        }

        public override String ToString ()
        {
            return "[RedeemCodeResponse]" + JsonMapper.ToJson (this);
        }
    }

    public sealed class Redirect
    {
        [JsonAlias("redirect_url")]
        public String redirectUrl;

        public Redirect ()
        {
        }

        public override String ToString ()
        {
            return "[Redirect]" + JsonMapper.ToJson (this);
        }
    }

    public sealed class CatalogsAvailable
    {
        /// <summary>
        /// The reply key is "catalog", in the singular, but it holds a list of catalogs.
        /// </summary>
        [JsonAlias("catalog")]
        public List<Catalog> catalogs;

        public List<String> available;

        public CatalogsAvailable ()
        {
        }
    }

    public sealed class Catalog
    {
        [JsonAlias("id")]
        public String catalogID;

        [JsonAlias("item_name")]
        public String name;

        [JsonAlias("tier_id")]
        public Int32 tierID;

        public List<CatalogItem> items;

        public Catalog ()
        {
        }
    }

    public sealed class CatalogItem
    {
        /// <summary>
        /// A string here, while RedeemedItem reads the same item_id key into an Int32.
        /// </summary>
        [JsonAlias("item_id")]
        public String itemID;

        [JsonAlias("item_type")]
        public String type;

        public Int32 quantity;

        public CatalogItem ()
        {
        }
    }

    public sealed class PurchasedItem
    {
        public String id;

        [JsonAlias("item_name")]
        public String name;

        public List<RedeemedItem> items;

        public PurchasedItem ()
        {

        }
    }

    public sealed class AuthStatus
    {
        public Boolean success;

        public AuthStatus ()
        {

        }
    }

    public sealed class TestGroupResponse
    {
        /// <summary>
        /// Read from the test_group key as a whole number.
        /// </summary>
        [JsonAlias("test_group")]
        public Int32 testGroup;

        public TestGroupResponse ()
        {
        }
    }
}
