/// <summary>How a battle mode is entered: the arena (JJC), a two-player team battle, or a free or ranked multiplayer room.</summary>
public enum ChallengeType
{
    JJC = 1,
    LIANGLADUIZHAN = 2,
    FREE = 3,
    RANKED = 4
}
