using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>The card table (Json/basic_card.json), loaded once and looked up by id.</summary>
    public class CardManager
    {
        private static CardManager _instance;
        private static object _lock = new object();

        private List<CardBase> m_list = new List<CardBase>();

        private bool m_bInited = false;

        public List<CardBase> list { get { return m_list; } }

        public bool Inited { get { return m_bInited; } }

        public static CardManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new CardManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Init()
        {
            SimpleLoader.LoadTextAsync("Json/basic_card.json", (dataJson) =>
            {
                m_list = new List<CardBase>();
                foreach (JObject entry in JArray.Parse(dataJson))
                {
                    m_list.Add(new CardBase(entry));
                }
                m_bInited = true;
            });
        }

        /// <summary>The entry with this id; null when there is none.</summary>
        public CardBase getCardById(int id)
        {
            return m_list.Find(x => x.cardId == id);
        }
    }
}
