/*
 * Looks up price tiers read from the Json/price_tier resource. The first FromInt call parses the
 * file into a dictionary keyed by tier id, and later calls reuse it. A duplicate id throws while
 * loading, and an unknown id throws KeyNotFoundException.
 */
using LitJson;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TelneRen.Store
{
    public static class PriceTier
    {
        private static Dictionary<int, Tier> _tiers;
        private static Dictionary<int, Tier> tiers
        {
            get
            {
                if (_tiers == null)
                {
                    _tiers = new Dictionary<int, Tier>();
                    List<Tier> tierList = JsonMapper.ToObject<List<Tier>>(TelneRenCache.Load<TextAsset>("Json/price_tier").text);
                    foreach (Tier tier in tierList)
                    {
                        _tiers.Add(tier.id, tier);
                    }
                }
                
                return _tiers;
            }
        }

        public static Tier FromInt(int tier)
        {
            return tiers[tier];
        }
    }

    public class Tier
    {
        public int id;
        public Dictionary<string, float> currency;

        public string Formatted(string currency)
        {
            // Formats the amount for a currency key with the current culture's currency format,
            // e.g. 0.99 becomes $0.99 under en-US. A missing key throws.
            return string.Format("{0:C}", this.currency[currency]);
        }

        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.AppendFormat("[Tier] id={0}, currency=[", id);
            foreach (KeyValuePair<string, float> entry in currency)
            {
                buf.AppendFormat("{0}:{1}, ", entry.Key, entry.Value);
            }
            // Drops the trailing comma and space left by the last entry.
            buf.Length -= 2;
            buf.Append("]");
            return buf.ToString();
        }
    }
}
