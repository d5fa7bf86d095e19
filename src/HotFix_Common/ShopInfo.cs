/*
 * Collects shop slots and returns them filtered by shop catalog or by box number.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;


namespace HotFix_Common
{
    public class ShopInfo
    {
        public List<ShopDetail> Shop_list { set;get;}

        public ShopInfo() { 
            Shop_list = new List<ShopDetail>();
        }
        public void add(ShopDetail s) { 
            Shop_list.Add(s);
        }
        public List<ShopDetail> getListByCatalog(int catalog) {
            List<ShopDetail> sl = new List<ShopDetail>();
            // Returns a new list either way, so callers may change the result without touching
            // Shop_list.
            if (Shop_list != null) { 
                for (int i = 0; i < Shop_list.Count; i++) { 
                    ShopDetail sd = Shop_list[i];
                    if (sd.Shop_catalog == catalog) { 
                        sl.Add(sd);
                    }
                }
                return sl;
            }
            return new List<ShopDetail>();
        }
        public ShopDetail getShopItemByBox(int box) { 
            
            // Returns the first slot with the given box number, or null if there is none.
            for(int i=0;i<Shop_list.Count;i++){ 
                ShopDetail sd = Shop_list[i];
                if (sd.Box == box) {
                    return sd;
                }
            }
            return null;
        }
    }
}
