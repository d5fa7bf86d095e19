using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of tab buttons with a line ("imgLine") under the selected one: clicking a tab moves the
/// line under it.
/// </summary>
public class TabGroupSelectedLine : MonoBehaviour
{
    const float MoveTime = 0.2f;

    readonly List<Transform> tabs = new List<Transform>();
    Transform line;

    void Awake()
    {
        line = transform.Find("imgLine");
        foreach (Transform child in transform)
        {
            Button button = child.GetComponent<Button>();
            if (child != line && button != null)
            {
                Transform tab = child;
                tabs.Add(tab);
                button.onClick.AddListener(() => ChangeLineIdx(tabs.IndexOf(tab)));
            }
        }
    }

    /// <summary>Puts the line under tab idx at once.</summary>
    public void ShowLine(int idx)
    {
        if (idx >= 0 && idx < tabs.Count)
        {
            line.localPosition = new Vector3(tabs[idx].localPosition.x, line.localPosition.y, 0);
        }
    }

    /// <summary>Moves the line under tab idx.</summary>
    public void ChangeLineIdx(int idx)
    {
        if (idx >= 0 && idx < tabs.Count)
        {
            line.DOLocalMoveX(tabs[idx].localPosition.x, MoveTime);
        }
    }
}
