/*
 * Keeps the player's item inventory as a list of ItemDetail, each pairing an item id and amount
 * with its ItemBase from ItemManager. Items whose base lookup returns null are never stored,
 * whether the list is built from server data or AddItem creates one. Lookups and updates scan the
 * list for the first entry with a matching id.
 */
using AMF;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HotFix_Common
{
    public class ItemInfo
    {
        public List<ItemDetail> List { get; set; }
        /// <summary>
        /// Leaves List null, so it must be assigned before any lookup or update.
        /// </summary>
        public ItemInfo()
        { }
        public ItemInfo(AMFObject infoObject)
        {
            List = new List<ItemDetail>();
            if (infoObject != null)
            {

                // Each entry is read as an AMFObject holding item_id and amount.
                IEnumerable ie = infoObject as IEnumerable;
                if (ie != null)
                {
                    foreach (object entry in ie)
                    {
                        Hashtable ht = (AMFObject)entry;
                        int id = int.Parse(ht["item_id"].ToString());
                        int amount = int.Parse(ht["amount"].ToString());
                        ItemDetail item = new ItemDetail(id, amount);
                        if (item.Basc != null)
                            List.Add(item);
                    }
                }

            }
        }
        public ItemDetail GetItemById(int id)
        {
            for (int i = 0; i < List.Count; i++)
            {
                ItemDetail it = List[i];
                if (it.Id == id)
                {
                    return it;
                }
            }
            return null;
        }
        /// <summary>
        /// An unknown id is ignored. An amount that would drop below zero is clamped to 0, and the
        /// entry stays in the list.
        /// </summary>
        public void DecItem(int id, int amount)
        {
            for (int i = 0; i < List.Count; i++)
            {
                ItemDetail it = List[i];
                if (it.Id == id)
                {
                    it.Amount -= amount;
                    if (it.Amount <= 0)
                    {
                        it.Amount = 0;
                    }

                    break;
                }
            }
        }
        /// <summary>
        /// Returns the updated or new entry, or null when the id is absent and has no ItemBase.
        /// Example: adding 3 to an entry holding 5 leaves 8.
        /// </summary>
        public ItemDetail AddItem(int id, int amount)
        {
            bool isHave = false;
            for (int i = 0; i < List.Count; i++)
            {
                ItemDetail it = List[i];
                if (it.Id == id)
                {
                    isHave = true;
                    it.Amount += amount;
                    return it;
                }
            }
            if (!isHave)
            {
                ItemDetail it = new ItemDetail(id, amount);
                if (it.Basc != null)
                {
                    List.Add(it);
                    return it;
                }
            }
            return null;
        }
    }
    public class ItemDetail
    {
        public ItemBase Basc;
        public int Id { get; set; }
        public int Amount { get; set; }
        public ItemDetail(int id, int amount)
        {
            Basc = ItemManager.Instance.GetItemById(id);
            Id = id;
            Amount = amount;
        }
    }
}
