/// <summary>
/// Names of the notifications the activity and quest panels listen to; each is the name its
/// sender (a proxy or the main screen) sends.
/// </summary>
public static class NotificationConst
{
    public const string ACTIVITY_DAILY_LOGIN_SUCCESS = "ACTIVITY_DAILY_LOGIN_SUCCESS";
    public const string ACTIVITY_GET_FIRST_CHARGE_SUCCESS = "ACTIVITY_GET_FIRST_CHARGE_SUCCESS";
    public const string CHARGE_SUCCESS = "CHARGE_SUCCESS";
    public const string NOTIFICATION_MAIN_TYPE_CHANGE = "NOTIFICATION_MAIN_TYPE_CHANGE";
    public const string QUEST_GET_INFO_SUCCESS = "QUEST_GET_INFO_SUCCESS";
    public const string QUEST_UPDATE_DAILY_SUCCESS = "QUEST_UPDATE_DAILY_SUCCESS";
    public const string QUEST_COMPLETE_DAILY_SUCCESS = "QUEST_COMPLETE_DAILY_SUCCESS";
    public const string QUEST_DAILY_BOX_SUCCESS = "QUEST_DAILY_BOX_SUCCESS";
    public const string SHOP_BUY_SUCCESS = "SHOP_BUY_SUCCESS";
}
