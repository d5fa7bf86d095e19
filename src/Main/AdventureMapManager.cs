using System;
using System.Collections.Generic;
using HotFix_Common;
using Newtonsoft.Json.Linq;

/// <summary>The adventure maps' table (Json/basic_adventure_map.json), loaded once and looked up by map id.</summary>
public class AdventureMapManager : BasicTable<AdventureMapManager, AdventureMapBase>
{
    protected override string Path { get { return "Json/basic_adventure_map.json"; } }

    protected override AdventureMapBase Entry(JObject row)
    {
        return new AdventureMapBase(row);
    }

    /// <summary>The map with this id; null when there is none.</summary>
    public AdventureMapBase GetAdMapBaseByMapId(int mapId)
    {
        return list.Find(x => x.MapId == mapId);
    }
}

/// <summary>When a map's dialogue is shown.</summary>
public enum AdventureMapDialogueTrigger
{
    /// <summary>The team panel opens and shows the map's battle condition.</summary>
    ON_SHOW_BATTLE_CONDITION = 1
}

/// <summary>
/// One adventure map, an entry of basic_adventure_map.json: its kind, the hero it forces (0 for
/// the player's choice), what it drops ("type id amount" entries, see RewardItem) and its dialogues.
/// </summary>
public class AdventureMapBase
{
    public int MapId { get; set; }
    public MapCatalog Catalog { get; set; }
    /// <summary>The tower icon's group (ad_tower_icon_N).</summary>
    public int Group { get; set; }
    public int Boss_id { get; set; }
    /// <summary>The map's recovery rate in percent; an elite map's condition text depends on it.</summary>
    public int Recovery { get; set; }
    public string Loots { get; set; }

    private List<AdMapDialogue> m_dialogues = new List<AdMapDialogue>();

    public AdventureMapBase(JObject data)
    {
        MapId = data.Value<int>("map_id");
        Catalog = (MapCatalog)data.Value<int>("catalog");
        Group = data.Value<int>("group");
        Boss_id = data.Value<int>("boss_id");
        Recovery = data.Value<int>("recovery");
        Loots = data.Value<string>("loots") ?? "";
        JArray dialogues = data["dialogues"] as JArray;
        if (dialogues != null)
        {
            foreach (JObject entry in dialogues)
            {
                m_dialogues.Add(new AdMapDialogue(entry));
            }
        }
    }

    /// <summary>The map's dialogue for this moment; null when it has none.</summary>
    public AdMapDialogue GetDialogueByTrigger(AdventureMapDialogueTrigger trigger)
    {
        return m_dialogues.Find(x => x.Trigger == trigger);
    }
}
