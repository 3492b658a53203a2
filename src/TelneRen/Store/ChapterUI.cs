/*
 * Chapter cell. After the base item setup, it casts the item to ChapterConfig, which throws
 * InvalidCastException for any other type. It then fills the short and long description labels and
 * the video URL. Finally it rebuilds its inner grid with one chapter-unit prefab per included unit
 * id, loading each unit's texture from the cache with the id as the path.
 */
using TelneRen.Store;
using UnityEngine;

namespace TelneRen.Store
{
    public class ChapterUI : ItemUI
    {
        public GameObject chapterUnitPrefab;
        public VideoButton videoButton;

        public override void Configure(ItemConfig data, bool availableForPurchase)
        {
            base.Configure(data, availableForPurchase);
            Configure((ChapterConfig) data);
        }

        private void Configure(ChapterConfig data)
        {
            labels["Short Description"].text = data.shortDescription;
            labels["Long Description"].text = data.longDescription;
            videoButton.movieURL = data.videoURL;

            UIGrid grid = GetComponentInChildren<UIGrid>();

            foreach (Transform child in grid.transform)
            {
                Destroy(child.gameObject);
            }

            foreach (string unitId in data.includedUnits)
            {
                GameObject newItem = NGUITools.AddChild(grid.gameObject, chapterUnitPrefab);
                newItem.GetComponentInChildren<UITexture>().mainTexture = TelneRenCache.Load<Texture>(unitId);
            }

            grid.Reposition();
        }
    }
}
