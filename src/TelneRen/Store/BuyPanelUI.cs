/*
 * Fills an NGUI grid with one prefab instance for each catalog item whose id is in the available
 * list. Configure sizes the grid cells from the prefab and builds the grid. The RefreshGrid
 * overloads rebuild it later, from either the stored items or a new list. Each rebuild first
 * destroys every existing child. Every spawned item's colliders are wired to this object's
 * UIDraggablePanel, so dragging an item scrolls the panel.
 */
using UnityEngine;

namespace TelneRen.Store
{
    public class BuyPanelUI : MonoBehaviour
    {
        public UIGrid grid;

        private GameObject prefab;
        private System.Collections.Generic.List<ItemConfig> items;

        public void Configure(GridConfig config, System.Collections.Generic.List <ItemConfig> items, System.Collections.Generic.List<string> availableItems)
        {
            this.items = items;

            prefab = config.prefab;
            // Cell size is the prefab's Background sprite scale plus the padding on each axis,
            // e.g. a 300x200 background with padding 20 gives 320x220 cells. Without a Background
            // sprite the cells are only the padding.
            Vector2 prefabScale = GetPrefabScale(prefab);
            grid.maxPerLine = config.maxPerLine;
            grid.cellWidth = prefabScale.x + config.cellPadding;
            grid.cellHeight = prefabScale.y + config.cellPadding;

            RefreshGrid(items, availableItems);
        }

        public void ClearGrid()
        {
            // Walks the children from last to first, so removing one does not shift the indices
            // still to visit.
            for (int i = grid.transform.childCount - 1; i >= 0; i--)
            {
                NGUITools.Destroy(grid.transform.GetChild(i).gameObject);
            }
            grid.Reposition();
        }

        public void RefreshGrid(System.Collections.Generic.List<string> availableItems)
        {
            RefreshGrid(items, availableItems);
        }

        public void RefreshGrid(System.Collections.Generic.List<ItemConfig> items, System.Collections.Generic.List<string> availableItems)
        {
            ClearGrid();
            foreach (ItemConfig item in items)
            {
                if(availableItems.Contains(item.id))
                {
                    // Copies the prefab's local scale and position onto the new child, replacing
                    // the values AddChild assigned.
                    GameObject newItem = NGUITools.AddChild(grid.gameObject, prefab);
                    newItem.transform.localScale = prefab.transform.localScale;
                    newItem.transform.localPosition = prefab.transform.localPosition;
                    newItem.GetComponent<ItemUI>().Configure(item, availableItems.Contains(item.id));

                    //Add modify all colliders so children drag the scroll view
                    BoxCollider[] colliders = newItem.GetComponentsInChildren<BoxCollider>();
                    foreach (BoxCollider collider in colliders)
                    {
                        collider.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = GetComponent<UIDraggablePanel>();
                    }
                }
            }

            grid.Reposition();
            GetComponent<UIDraggablePanel>().ResetPosition();
        }

        private Vector2 GetPrefabScale(GameObject prefab)
        {
            UISprite[] sprites = prefab.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                if (sprite.name.Equals("Background"))
                {
                    return sprite.cachedTransform.localScale;
                }
            }

            return new Vector2();
        }
    }
}
