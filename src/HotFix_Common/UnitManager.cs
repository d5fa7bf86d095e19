using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>The unit table (Json/basic_unit.json), loaded once and looked up by id.</summary>
    public class UnitManager
    {
        private static UnitManager _instance;
        private static object _lock = new object();

        private List<UnitBase> m_list = new List<UnitBase>();

        private bool m_bInited = false;

        public List<UnitBase> list { get { return m_list; } }

        public bool Inited { get { return m_bInited; } }

        public static UnitManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new UnitManager();
                        }
                    }
                }

                return _instance;
            }
        }

        public void Init()
        {
            SimpleLoader.LoadTextAsync("Json/basic_unit.json", (dataJson) =>
            {
                m_list = new List<UnitBase>();
                foreach (JObject entry in JArray.Parse(dataJson))
                {
                    m_list.Add(new UnitBase(entry));
                }
                m_bInited = true;
            });
        }

        /// <summary>The entry with this id; null when there is none.</summary>
        public UnitBase getUnitBaseById(int id)
        {
            return m_list.Find(x => x.unitId == id);
        }
    }
}
