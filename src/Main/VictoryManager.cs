using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The battles' victory conditions (Json/basic_victory.json), by the id a map's
/// MapVictoryCondition names; loaded once, before a battle is set up.
/// </summary>
public class VictoryManager
{
    private static VictoryManager _instance;
    private static object _lock = new object();

    private List<JObject> m_list = new List<JObject>();

    private bool m_bInited = false;

    public List<JObject> list { get { return m_list; } }

    public static VictoryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new VictoryManager();
                    }
                }
            }

            return _instance;
        }
    }

    /// <summary>Loads the table the first time; later calls keep it.</summary>
    public void Init()
    {
        if (m_bInited)
        {
            return;
        }
        SimpleLoader.LoadTextAsync("Json/basic_victory.json", (dataJson) =>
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
