using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a card panel's name label: shows the card's name with the count of copies, and follows
/// locale changes.
/// </summary>
public class LocaleForCardName : MonoBehaviour
{
    int cardId;
    int amount;

    void Awake()
    {
        LocaleManager.onLocaleChangeDelegate += Refresh;
    }

    void OnDestroy()
    {
        LocaleManager.onLocaleChangeDelegate -= Refresh;
    }

    /// <summary>Shows card card_id's name, followed by " x" and the amount when it is above 1.</summary>
    public void SetCard(int card_id, int showAmount)
    {
        cardId = card_id;
        amount = showAmount;
        Refresh();
    }

    void Refresh()
    {
        Text label = GetComponent<Text>();
        if (label == null || cardId == 0)
        {
            return;
        }
        string name = LocaleManager.GetStringById(LocaleManager.SYSTEM, "CardName", cardId.ToString());
        label.text = amount > 1 ? name + " x" + amount : name;
    }
}
