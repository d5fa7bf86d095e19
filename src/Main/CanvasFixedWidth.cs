using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a screen's canvas: a screen wider than the 1136x640 design keeps the design height and
/// shows more width (the scaler matches height); a narrower one keeps the design width.
/// </summary>
public class CanvasFixedWidth : MonoBehaviour
{
    const float DesignWidth = 1136f;
    const float DesignHeight = 640f;

    void Awake()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        if (scaler != null)
        {
            scaler.matchWidthOrHeight = (float)Screen.width / Screen.height >= DesignWidth / DesignHeight ? 1 : 0;
        }
    }
}
