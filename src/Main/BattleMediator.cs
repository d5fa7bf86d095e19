/// <summary>
/// The battle scene's mediator is not in these files; the names of its notifications that the
/// screens around it send and hear.
/// </summary>
public static class BattleMediator
{
    /// <summary>A battle's result was saved.</summary>
    public const string LOG_SAVE_SUCCESS = "BattleMediator.LOG_SAVE_SUCCESS";
}
