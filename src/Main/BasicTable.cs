using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// A basic table under Assets (a JSON array of entries), one instance for the run: Init loads it
/// in the background, then list holds an entry for each row and Inited is true.
/// </summary>
public abstract class BasicTable<TSelf, TEntry> where TSelf : BasicTable<TSelf, TEntry>, new()
{
    private static TSelf _instance;
    private static object _lock = new object();

    private List<TEntry> m_list = new List<TEntry>();

    private bool m_bInited = false;

    public List<TEntry> list { get { return m_list; } }

    public bool Inited { get { return m_bInited; } }

    public static TSelf Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new TSelf();
                    }
                }
            }

            return _instance;
        }
    }

    /// <summary>The table's path under Assets.</summary>
    protected abstract string Path { get; }

    /// <summary>One row as the table keeps it.</summary>
    protected abstract TEntry Entry(JObject row);

    public virtual void Init()
    {
        SimpleLoader.LoadTextAsync(Path, (dataJson) =>
        {
            m_list = new List<TEntry>();
            foreach (JObject row in JArray.Parse(dataJson))
            {
                m_list.Add(Entry(row));
            }
            m_bInited = true;
        });
    }
}
