using UnityEngine;

/// <summary>
/// The small battlefield ("Map") of the card info screen that plays a card's preview. The preview
/// itself is drawn by the battle scene's renderer; here the card's preview script is kept for it.
/// </summary>
public class CardInfoBattleView : MonoBehaviour
{
    /// <summary>The preview being played, as the card's configuration gives it.</summary>
    public string BattleString { get; private set; } = "";

    public void SetBattleString(string battle)
    {
        BattleString = battle ?? "";
    }
}
