namespace Packet
{
    /// <summary>
    /// The kind of a room or game, sent as its number (RoomPacket.RoomType, GameInitPacket.GameType,
    /// a friend's invite). Names that share a number are the same kind as different screens call
    /// it: the battle-loading scene each picks for it is the same.
    /// </summary>
    public enum RoomType
    {
        None = 0,

        /// <summary>An adventure map battle.</summary>
        Campaign = 1,
        CAMPAIGN = 1,

        /// <summary>The 1v1 ladder arena (ArenaScene); loads Battle1V1LoadScene.</summary>
        Arena = 2,
        ARENA_BATTLE = 2,
        Type2 = 2,
        Jjc = 2,

        /// <summary>A room of four; its game loads BattleLoadScene.</summary>
        RoomType_3 = 3,
        ArenaGame = 3,
        Jjc2i2 = 3,

        /// <summary>A room of three; its game loads Battle3V3LoadScene.</summary>
        RoomType_3V3 = 4,
        THREE_BATTLE = 4,
        Jjc3v3 = 4,

        /// <summary>A room of two; its game loads Battle2V2LoadScene.</summary>
        RoomType_1V1 = 5,
        Type5 = 5,
        Jjc1v1 = 5,

        /// <summary>The multiplayer screen's three pages, in the order of their level gates: the rooms of four, three and two.</summary>
        ARENA_DESKTOP_DUOBLE = 3,
        ARENA_DESKTOP_DRAGON = 4,
        ARENA_DESKTOP_DUOBLERANKED = 5,

        PVE_BATTLE = 9,
        PVP_BATTLE = 10,
        LAB_BATTLE = 11,

        /// <summary>The battle tutorial.</summary>
        Tduel = 12
    }
}
