using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a label whose text depends on the locale: when it starts and when the locale changes, the
/// label is rebuilt from getTextMethodDelegate, which the screen sets.
/// </summary>
public class LocaleForText : MonoBehaviour
{
    /// <summary>Gives the label's text in the current locale.</summary>
    public Func<string> getTextMethodDelegate;

    Text label;

    void Awake()
    {
        label = GetComponent<Text>();
        LocaleManager.onLocaleChangeDelegate += OnLocaleChange;
    }

    void Start()
    {
        OnLocaleChange();
    }

    void OnDestroy()
    {
        LocaleManager.onLocaleChangeDelegate -= OnLocaleChange;
    }

    void OnLocaleChange()
    {
        if (getTextMethodDelegate != null && label != null)
        {
            label.text = getTextMethodDelegate();
            ArabicTextFix();
        }
    }

    /// <summary>Sets the label's current text right to left where the locale reads that way.</summary>
    public void ArabicTextFix()
    {
        if (label != null)
        {
            RTLTextFixer.Create(label);
        }
    }
}
