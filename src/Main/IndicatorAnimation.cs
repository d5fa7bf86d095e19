/*
 * Sizes the tutorial's tap marker to its target and makes it pulse by rescaling it every frame.
 */
using UnityEngine;

/// <summary>The tutorial's tap marker: sized to the target and pulsing.</summary>
public class IndicatorAnimation : MonoBehaviour
{
    const float Pulse = 0.1f;
    const float Speed = 4f;

    float time;

    public void SetSize(float width, float height)
    {
        GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    void Update()
    {
        time += Time.deltaTime;
        // Abs keeps the scale between 1 and 1.1, with a peak every pi/4 (about 0.79) seconds.
        float scale = 1 + Mathf.Abs(Mathf.Sin(time * Speed)) * Pulse;
        transform.localScale = new Vector3(scale, scale, 1);
    }
}
