/// <summary>Names under which the screens keep things in PlayerPrefs and the local log.</summary>
public static class PrefsName
{
    /// <summary>1 when the quests are to be fetched again (after a battle).</summary>
    public const string QuestUpdate = "QuestUpdate";

    /// <summary>The main screen's battle link, as the local error log names it.</summary>
    public const string MainMediatorBattel = "mainMediator.battle";
}
