namespace LockStep
{
    /// <summary>
    /// A unit of the lock-step battle. The battle scene creates and drives it; the client's unit
    /// states (BaseState and its subclasses) only keep the one they are given.
    /// </summary>
    public class BattleUnitObject
    {
    }
}
