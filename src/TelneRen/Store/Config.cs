/*
 * Data types for the store. PanelConfig and GridConfig describe a store screen and its item grid.
 * ItemConfig and its ChapterConfig, UnitConfig and PackageConfig subclasses are filled by LitJson
 * from the catalog file. Catalog is the root and holds one list per kind, so the list an entry
 * sits in decides which subclass it becomes.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace TelneRen.Store
{
    public class PanelConfig
    {
        public string heading;
        public UIPanel panel;
        public GridConfig gridConfig;
        public List<ItemConfig> items;
        public bool showStoreButton;
        public bool showScrollbar;

        public PanelConfig(string heading, UIPanel panel, GridConfig gridConfig, List<ItemConfig> items, bool showStoreButton, bool showScrollbar)
        {
            this.heading = heading;
            this.panel = panel;
            this.gridConfig = gridConfig;
            this.items = items;
            this.showStoreButton = showStoreButton;
            this.showScrollbar = showScrollbar;
        }
    }

    public class GridConfig
    {
        public GameObject prefab;
        public int maxPerLine;
        public float cellPadding;

        public GridConfig(GameObject prefab, int maxPerLine, float cellPadding)
        {
            this.prefab = prefab;
            this.maxPerLine = maxPerLine;
            this.cellPadding = cellPadding;
        }
    }

    public class ItemConfig
    {
        /// <summary>
        /// These field initializers are the values kept when the JSON omits a key.
        /// </summary>
        public string id = "0000000000";
        public string name = "ITEMNAME";
        public string description = "ITEMDESC";
        public bool featured;
        /// <summary>
        /// StoreUI replaces this tier with the backend's tier for a matching id, and
        /// PriceTier.FromInt turns it into prices.
        /// </summary>
        [JsonAlias("tier", false)]
        public int priceTier = 1;

        [JsonAlias("texture_resource", false)]
        public string textureResourcePath = "GUI/Images/Portraits/mm_unit_CommanderA01";
        /// <summary>
        /// Loads the texture from the cache on the first read and keeps it, so a later change to
        /// textureResourcePath does not reload it.
        /// </summary>
        public Texture texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = TelneRenCache.Load<Texture>(textureResourcePath);
                }
                return _texture;
            }
        }

        private Texture _texture;
    }

    public class ChapterConfig : ItemConfig
    {
        [JsonAlias("short_description", false)]
        public string shortDescription = "ITMSHRTDESC";
        [JsonAlias("long_description", false)]
        public string longDescription = "ITEMLONGDESCRIPTION";
        /// <summary>
        /// Unit ids. ChapterUI also uses each one as the cache path for that unit's texture.
        /// </summary>
        [JsonAlias("included_units", false)]
        public List<string> includedUnits = new List<string>();

        [JsonAlias("video_url", false)]
        public string videoURL = "VIDEOURL";
    }

    public class UnitConfig : ItemConfig
    {
        [JsonAlias("charity", false)]
        public bool hasCharity;
    }

    public class PackageConfig : ItemConfig
    {
    }

    public class Catalog
    {
        public List<ChapterConfig> chapters;
        public List<UnitConfig> units;
        public List<PackageConfig> packages;
    }
}
