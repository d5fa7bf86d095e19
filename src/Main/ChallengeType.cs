/// <summary>
/// How a battle mode is entered: a room (JJC) or a quick match (LIANGLADUIZHAN). The multiplayer
/// screen's quick match (FREE) and its room with friends (RANKED) are the same two ways.
/// </summary>
public enum ChallengeType
{
    JJC = 1,
    LIANGLADUIZHAN = 2,
    FREE = 2,
    RANKED = 1
}
