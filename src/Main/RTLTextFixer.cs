using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a label's text in reading order for right-to-left locales: the text set on the label is
/// turned once, and text that is already turned is left alone.
/// </summary>
public class RTLTextFixer : MonoBehaviour
{
    Text label;
    string fixedText;

    /// <summary>Adds the fixer to the label when it has none and turns its current text.</summary>
    public static RTLTextFixer Create(Text text)
    {
        RTLTextFixer fixer = text.gameObject.GetComponent<RTLTextFixer>();
        if (fixer == null)
        {
            fixer = text.gameObject.AddComponent<RTLTextFixer>();
        }
        fixer.label = text;
        fixer.Fix();
        return fixer;
    }

    public void Fix()
    {
        if (label == null || label.text == fixedText)
        {
            return;
        }
        fixedText = LocaleManager.GetRTLSupportText(label.text);
        label.text = fixedText;
    }
}
