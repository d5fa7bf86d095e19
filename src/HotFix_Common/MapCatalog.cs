namespace HotFix_Common
{
    /// <summary>
    /// What kind of battle a map is. The server sends it as a number ("catalog"); Unknown, the
    /// default, is a battle set up without a catalog, such as the arena's.
    /// </summary>
    public enum MapCatalog
    {
        Unknown = 0,
        ADVENTURE_MAP_CATALOG_NORMAL = 1,
        ADVENTURE_MAP_CATALOG_BOSS = 2,
        ADVENTURE_MAP_CATALOG_ELITE = 3,
        ADVENTURE_MAP_CATALOG_RANDOM = 4,
        ADVENTURE_MAP_CATALOG_BONUS = 5,
        ADVENTURE_MAP_CATALOG_STAMINA = 6,
        /// <summary>Enemies come in timed waves (the map's respawn and card lists).</summary>
        Train = 7,
        /// <summary>Timed waves too, as Train.</summary>
        MOUNTAIN = 8,
        /// <summary>The tutorial battle of the battle-help screen.</summary>
        BattleHelp = 9,
        /// <summary>A battle started from the debug screen.</summary>
        Debug = 10
    }
}
