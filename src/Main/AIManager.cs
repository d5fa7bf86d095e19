using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The computer players' table (Json/basic_ai.json), loaded once at start for the battle, which
/// reads the entries by id.
/// </summary>
public class AIManager
{
    private static AIManager _instance;
    private static object _lock = new object();

    private List<JObject> m_list = new List<JObject>();

    private bool m_bInited = false;

    public List<JObject> list { get { return m_list; } }

    public bool Inited { get { return m_bInited; } }

    public static AIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new AIManager();
                    }
                }
            }

            return _instance;
        }
    }

    public void Init()
    {
        SimpleLoader.LoadTextAsync("Json/basic_ai.json", (dataJson) =>
        {
            m_list = new List<JObject>();
            foreach (JObject entry in JArray.Parse(dataJson))
            {
                m_list.Add(entry);
            }
            m_bInited = true;
        });
    }
}
