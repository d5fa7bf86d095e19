namespace Packet
{
    /// <summary>
    /// What a RoomPacket asks for (client) or reports (server), sent as its number. Names that
    /// share a number are the same command as different screens call it.
    /// </summary>
    public enum RoomCommand
    {
        None = 0,

        /// <summary>Create a room; the answer carries the new room id.</summary>
        Create = 1,
        RcCreate = 1,
        Room_Create = 1,

        /// <summary>Join the room of a friend's invite.</summary>
        Join = 2,
        Room_Join = 2,

        /// <summary>A player left the room.</summary>
        Leave = 3,
        Room_Leave = 3,

        /// <summary>A player is ready.</summary>
        Ready = 4,
        Room_Ready = 4,

        ReadyCancel = 5,

        /// <summary>The owner removes a player; the removed player gets Kick.</summary>
        Kick = 6,

        /// <summary>The rest of the room, after a player was removed.</summary>
        Room_Remove = 7,

        /// <summary>A player chose another race.</summary>
        SelectRace = 8,

        /// <summary>The whole room, after any other change.</summary>
        Room_Update_All = 9,

        /// <summary>Matching began; the packet carries the expected wait.</summary>
        Match = 10,
        RcOpen = 10,

        /// <summary>Matching stopped.</summary>
        Cancel = 11,
        RcClosed = 11,

        /// <summary>Ask for the player's running game (op code RoomQuery).</summary>
        Query = 12,

        /// <summary>The client's version differs from the room's.</summary>
        AppVersionIncorrect = 13,

        RoomIsFull = 14
    }
}
