using Newtonsoft.Json.Linq;

/// <summary>
/// The battles' victory conditions (Json/basic_victory.json), by the id a map's
/// MapVictoryCondition names; loaded once, before a battle is set up.
/// </summary>
public class VictoryManager : BasicTable<VictoryManager, JObject>
{
    protected override string Path { get { return "Json/basic_victory.json"; } }

    protected override JObject Entry(JObject row)
    {
        return row;
    }

    /// <summary>Loads the table the first time; later calls keep it.</summary>
    public override void Init()
    {
        if (!Inited)
        {
            base.Init();
        }
    }
}
