/*
 * Turns one map's server reply into a map id, a boss id and a list of card pairs. The flat
 * "card_list" array is read two entries at a time, and each pair becomes its own two-item list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HotFix_Common
{
    /// <summary>
    /// Holds a single map's troop data. Each entry of List is a List&lt;object&gt; of exactly two
    /// items, not an object array.
    /// </summary>
    public class MapSelectTroopDetail
    {
        public int Map_id;                       // 地图ID
        public int Boss_id;                      // 地图Boss ID
        public List<object> List;                // 地图卡牌队伍信息object[2](hero, monster)   用原Card

        public MapSelectTroopDetail(int map_id, int boss_id, AMF.AMFObject data)
        {
            Map_id = map_id;
            Boss_id = boss_id;
            List = new List<object>();

            // The `as` cast gives null when "card_list" is absent or not an object array, so List
            // stays empty instead of throwing.
            var list = data["card_list"] as object[];
            if (list != null)
            {
                // Steps by two: entries 0 and 1 form the first pair, 2 and 3 the second. For
                // example, six entries give three pairs.
                for (int i = 0; i < list.Length; i += 2)
                {
                    List<object> cardList = new List<object>();
                    // Each slot is cast with `as`, so an element that is not an AMFObject is
                    // stored as null rather than failing.
                    cardList.Add(list[i] as AMF.AMFObject);
                    cardList.Add(list[i + 1] as AMF.AMFObject);
                    List.Add(cardList);
                }
            }
        }
    }
}
