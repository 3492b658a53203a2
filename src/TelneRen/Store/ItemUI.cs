/*
 * Base for store item cells. Configure gathers every child UILabel, inactive ones included, into a
 * dictionary keyed by GameObject name. It then fills the Heading and Description labels, the
 * Featured marker and the Headshot texture, and configures the Buy Button with currency usd.
 * Dictionary.Add throws on duplicate label names or on a second Configure call on one instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelneRen.Store
{
    public abstract class ItemUI : MonoBehaviour
    {
        protected Dictionary<string, UILabel> labels = new Dictionary<string, UILabel>();
        protected Dictionary<string, UISprite> sprites = new Dictionary<string, UISprite>();

        public virtual void Configure(ItemConfig item, bool availableForPurchase)
        {
            UILabel[] allLabels = GetComponentsInChildren<UILabel>(true);
            foreach (UILabel label in allLabels)
            {
                labels.Add(label.name, label);
            }

            labels["Heading"].text = item.name;
            labels["Description"].text = item.description;

            NGUITools.SetActive(transform.Find("Featured").gameObject, item.featured);

            transform.Find("Buy Button").GetComponent<BuyButtonUI>().Configure(item, "usd");
            transform.Find("Headshot").GetComponent<UITexture>().mainTexture = item.texture;
        }
    }
}
