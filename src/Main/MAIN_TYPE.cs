/// <summary>
/// A tab of the lobby, the body of NOTIFICATION_MAIN_TYPE_CHANGE. SETTING is the challenge tab,
/// where the battle modes are set up.
/// </summary>
public enum MAIN_TYPE
{
    SETTING = 1
}
