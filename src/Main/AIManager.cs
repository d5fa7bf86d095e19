using Newtonsoft.Json.Linq;

/// <summary>
/// The computer players' table (Json/basic_ai.json), loaded once at start for the battle, which
/// reads the entries by id.
/// </summary>
public class AIManager : BasicTable<AIManager, JObject>
{
    protected override string Path { get { return "Json/basic_ai.json"; } }

    protected override JObject Entry(JObject row)
    {
        return row;
    }
}
