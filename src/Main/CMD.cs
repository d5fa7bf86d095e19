/// <summary>Names of the game-wide commands sent as notifications.</summary>
public static class CMD
{
    /// <summary>Sent by the heartbeat when the server's day changes.</summary>
    public const string ZERO_UPDATE_GAME = "ZERO_UPDATE_GAME";
}
