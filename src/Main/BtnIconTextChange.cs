using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A price or bonus tag: an icon ("imgIcon") beside a label ("lblVal"). Setting the text lays
/// the pair out centred, the icon left of the text or right of it.
/// </summary>
public class BtnIconTextChange : MonoBehaviour
{
    /// <summary>Space between the icon and the text.</summary>
    public float spacing = 4f;

    /// <summary>Shows the text with the icon on its left.</summary>
    public void updateIconText(string text)
    {
        Layout(text, false);
    }

    /// <summary>Shows the text with the icon on its right.</summary>
    public void updateIconRight(string text)
    {
        Layout(text, true);
    }

    void Layout(string text, bool iconRight)
    {
        Text label = GameUtility.GetChildComponent<Text>(gameObject, "lblVal");
        RectTransform icon = GameUtility.GetChildComponent<RectTransform>(gameObject, "imgIcon");
        label.text = text;
        float textWidth = label.preferredWidth;
        float iconWidth = icon.sizeDelta.x;
        float total = textWidth + spacing + iconWidth;
        float left = -total / 2;
        if (iconRight)
        {
            label.transform.localPosition = new Vector3(left + textWidth / 2, label.transform.localPosition.y);
            icon.localPosition = new Vector3(left + textWidth + spacing + iconWidth / 2, icon.localPosition.y);
        }
        else
        {
            icon.localPosition = new Vector3(left + iconWidth / 2, icon.localPosition.y);
            label.transform.localPosition = new Vector3(left + iconWidth + spacing + textWidth / 2, label.transform.localPosition.y);
        }
    }
}
