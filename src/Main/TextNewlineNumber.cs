using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a wrapping label's text and makes the label as tall as its lines: the line count is the
/// text's own lines plus those the label's width wraps.
/// </summary>
public class TextNewlineNumber
{
    readonly Text label;
    readonly float lineSpacing;

    public TextNewlineNumber(Text label, float lineSpacing)
    {
        this.label = label;
        this.lineSpacing = lineSpacing;
    }

    public int SetTextContent(string content)
    {
        label.text = content;
        RectTransform rt = label.rectTransform;
        float width = rt.sizeDelta.x;
        int lines = 0;
        foreach (string line in content.Split('\n'))
        {
            label.text = line;
            lines += width > 0 ? Mathf.Max(1, Mathf.CeilToInt(label.preferredWidth / width)) : 1;
        }
        label.text = content;
        rt.sizeDelta = new Vector2(width, lines * label.fontSize * 1.2f * lineSpacing);
        return lines;
    }
}
