/*
 * Purchase-complete popup showing the bought item's texture and name. When given a parent, it sits
 * 100 units below the parent's local z. On close it sends OnCompleteClose to that parent and then
 * destroys itself. The one-argument Configure passes no parent, so closing that popup only
 * destroys it.
 */
using UnityEngine;

namespace TelneRen.Store
{
    public class CompleteUI : MonoBehaviour
    {
        [HideInInspector]
        public GameObject parentObject;

        public GameObject headshot;
        public GameObject headshotHighlight;

        public void Configure(ItemConfig item)
        {
            Configure(null, item);
        }

        public void Configure(GameObject parent, ItemConfig item)
        {
            parentObject = parent;
            if (parent != null)
                transform.localPosition = new Vector3(0, 0, parent.transform.localPosition.z - 100);

            GetComponentInChildren<UITexture>().mainTexture = item.texture;
            GetComponentInChildren<UILabel>().text = item.name;

            //Make big units smaller to fit within the CompleteUI
            if (item.texture.width == 256)
            {
                // Only the x scale shrinks, e.g. a headshot 200 wide becomes 150; y and z keep
                // their values.
                headshot.transform.localScale = new Vector3(headshot.transform.localScale.x * .75f, headshot.transform.localScale.y, headshot.transform.localScale.z);
                headshotHighlight.transform.localScale = new Vector3(headshotHighlight.transform.localScale.x * .75f, headshotHighlight.transform.localScale.y, headshotHighlight.transform.localScale.z);
            }
        }

        private void OnClose(GameObject button)
        {
            if (parentObject != null)
                parentObject.SendMessage("OnCompleteClose");
            NGUITools.Destroy(this.gameObject);
        }
    }
}
