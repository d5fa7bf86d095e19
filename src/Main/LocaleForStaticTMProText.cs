using TMPro;
using UnityEngine;

/// <summary>
/// On a TextMeshPro label showing a fixed text of the locale table (sheet Sheet, id ID); the text
/// follows locale changes.
/// </summary>
public class LocaleForStaticTMProText : MonoBehaviour
{
    /// <summary>The system table's sheet of the text.</summary>
    public string Sheet = "ButtonText";

    string id;

    /// <summary>The text's id in the sheet; setting it shows that text.</summary>
    public string ID
    {
        get { return id; }
        set
        {
            id = value;
            Refresh();
        }
    }

    void Awake()
    {
        LocaleManager.onLocaleChangeDelegate += Refresh;
    }

    void OnDestroy()
    {
        LocaleManager.onLocaleChangeDelegate -= Refresh;
    }

    void Refresh()
    {
        TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();
        if (label != null && !string.IsNullOrEmpty(id))
        {
            label.text = LocaleManager.GetStringById(LocaleManager.SYSTEM, Sheet, id);
        }
    }
}
