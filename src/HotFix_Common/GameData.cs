namespace HotFix_Common
{
    /// <summary>
    /// The state of the battle now running, shared by the screens around it. No battle runs at
    /// the start, so g_bBattleEnd starts true.
    /// </summary>
    public static class GameData
    {
        /// <summary>The kind of the game now running or last run.</summary>
        public static Packet.RoomType g_GameType;

        /// <summary>True while no battle runs (the heartbeat waits for it).</summary>
        public static bool g_bBattleEnd = true;

        /// <summary>True once the player has left the battle.</summary>
        public static bool g_bBattleExit;

        /// <summary>True while a window over the battle holds it.</summary>
        public static bool g_bPause;

        /// <summary>True while a recorded game is played back.</summary>
        public static bool g_bReplayMode;
    }
}
