/*
 * Defines two models for shop data. ItemBase parses one item config object into typed properties
 * and also keeps the raw object. ShopDetail describes one shop slot whose box number indexes the
 * box config table and the box contents table. Its name and description are fetched from the
 * locale tables on every read.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Dynamic;


namespace HotFix_Common
{
    public class ItemBase
    {
        /// <summary>
        /// 道具基本配置
        /// </summary>
        public JObject Base;
        public int Id { set; get; }
        public string Name { set; get; }
        public int Type { set; get; }
        public string Desc { set; get; }
        public int Icon { set; get; }
        public string Effect { set; get; }
        public int Frame { set; get; }
        public int Catalog { set; get; }
        public ItemBase() { }
        /// <summary>
        /// Every numeric field goes through int.Parse on the token text, so a missing or
        /// non-numeric key throws.
        /// </summary>
        public ItemBase(JObject data)
        {
            Base = data;
            Id = int.Parse(data["id"].ToString());
            Name = data["name"].ToString();
            Type = int.Parse(data["type"].ToString());
            Desc = data["desc"].ToString();
            Icon = int.Parse(data["icon"].ToString());
            Effect = data["effect"].ToString();
            Frame = int.Parse(data["frame"].ToString());
            Catalog = int.Parse(data["catalog"].ToString());
        }

    }
    public class ShopDetail
    {
        public int Shop_catalog { set; get; }
        public int Buy { set; get; }
        public int Tag { set; get; }
        public int Box { set; get; }
        public JObject Basic { set; get; }
        public JArray BoxItemList;
        /// <summary>
        /// Looked up by the box number on every access, so a locale change shows up without
        /// rebuilding the object.
        /// </summary>
        public string Name //物品名字
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.SHOP_BOX_NAME, null, this.Box.ToString());
            }
        }
        public string GetName() { return this.Name; }
        public string GetDesc() { return this.Desc; }
        public string Desc//物品描述
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.SHOP_BOX_DESC, null, this.Box.ToString());
            }
        }
        public string Loot;
        public int Item_Catalog;

        public ShopDetail() { }
        public ShopDetail(int shop_catalog, int tag, int box, int buy, JArray list, JArray boxItemList)
        {
            this.Shop_catalog = shop_catalog;
            this.Buy = buy;
            this.Tag = tag;
            this.Box = box;
            // box counts from 1, so box 3 reads list[2]. The same position is used in boxItemList
            // below.
            this.Basic = list[box - 1] as JObject;
            this.Item_Catalog = this.Basic.Value<int>("catalog");
            this.BoxItemList = boxItemList[box - 1] as JArray;
            this.Loot = this.Basic.Value<string>("loots");
        }

    }
}
