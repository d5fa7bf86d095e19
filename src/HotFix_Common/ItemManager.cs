/*
 * Loads the item table from a JSON array once and serves items by numeric id. Init reads the text
 * asynchronously, and InitAsync builds a list whose positions match the ids. It then sets Inited
 * and reports success to the callback. GetItemById relies on that position-to-id mapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class ItemManager
    {
        private static ItemManager _instance;
        private static object _lock = new object();

        /// <summary>
        /// Static, so every instance shares it. Position N-1 holds the item whose id is N.
        /// </summary>
        private static List<ItemBase> m_listItem;

        private bool m_bInited = false;

        public List<ItemBase> list { get { return m_listItem; } }

        public bool Inited { get { return m_bInited; } }

        public static ItemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ItemManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Init(Action<bool> callback)
        {
            // The callback runs only after parsing finishes. If parsing throws, it is never
            // called.
            SimpleLoader.LoadTextAsync("Json/basic_Items.json", (dataJson) => {
                InitAsync(dataJson);
                callback?.Invoke(true);
            });
        }

        private void InitAsync(string dataJson)
        {
            m_listItem = new List<ItemBase>();
            JArray arrValue = JArray.Parse(dataJson);
            for (int i = 0; i < arrValue.Count; i++)
            {
                var subjson = arrValue[i] as JObject;
                // An entry with id 0 or less still gets a null slot, so the later entries keep
                // their positions. GetItemById assumes the entry with id N sits at index N-1 in
                // the JSON array.
                if (subjson.Value<int>("id") > 0)
                {
                    var i_struct = new ItemBase(subjson);
                    m_listItem.Add(i_struct);
                }
                else
                {
                    m_listItem.Add(null);
                }
            }

            m_bInited = true;
        }

        public ItemBase GetItemById(int itemId)
        {
            // Ids outside 1..Count return null. For example, id 1 reads index 0. An id whose slot
            // was a non-positive entry also returns null.
            if (itemId > 0 && itemId <= m_listItem.Count)
            {
                return m_listItem[itemId - 1];
            }

            return null;
        }

        /// <summary>
        /// 只是重置掉m_bInited
        /// </summary>
        public void Clear()
        {
            // The list is kept, so GetItemById still answers after Clear.
            m_bInited = false;
        }
    }
}
