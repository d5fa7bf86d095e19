using UnityEngine;
using UnityEngine.UI;

/// <summary>A currency counter ("lblVal"): a new value is shown at once or counted up (or down) to over a short time.</summary>
public class LabelNumberAnimation : MonoBehaviour
{
    const float Duration = 0.5f;

    int from;
    int to;
    float elapsed = Duration;

    public void SetValue(int value, bool animate = false)
    {
        from = animate ? Shown() : value;
        to = value;
        elapsed = animate ? 0 : Duration;
        Show(animate ? from : value);
    }

    void Update()
    {
        if (elapsed >= Duration)
        {
            return;
        }
        elapsed += Time.deltaTime;
        Show(elapsed >= Duration ? to : from + Mathf.RoundToInt((to - from) * elapsed / Duration));
    }

    int Shown()
    {
        return int.TryParse(GameUtility.GetChildComponent<Text>(gameObject, "lblVal").text, out int v) ? v : to;
    }

    void Show(int value)
    {
        GameUtility.GetChildComponent<Text>(gameObject, "lblVal").text = value.ToString();
    }
}
