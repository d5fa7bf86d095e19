/// <summary>Names of the inn and server-link notifications.</summary>
public static class NotifyConst
{
    public const string INN_LOTTERY_SUCCESS = "INN_LOTTERY_SUCCESS";
    public const string INN_LOTTERY_REFRESH_SUCCESS = "INN_LOTTERY_REFRESH_SUCCESS";
    /// <summary>Sent by the remote service when a call fails.</summary>
    public const string SERVICE_LINK_ERROR = "SERVICE_LINK_ERROR";
}
