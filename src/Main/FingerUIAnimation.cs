using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tutorial pointer: a frame ("imgFrame") around what to tap and a finger ("imgFinger") that
/// bobs above it.
/// </summary>
public class FingerUIAnimation : MonoBehaviour
{
    const float BobHeight = 10f;
    const float BobSpeed = 6f;

    Transform finger;
    Vector3 fingerStart;
    float time;

    void Awake()
    {
        finger = transform.Find("imgFinger");
        fingerStart = finger.localPosition;
    }

    void Update()
    {
        time += Time.deltaTime;
        finger.localPosition = fingerStart + new Vector3(0, Mathf.Abs(Mathf.Sin(time * BobSpeed)) * BobHeight, 0);
    }

    public void SetFrameSize(Vector2 size)
    {
        GameUtility.GetChildComponent<RectTransform>(gameObject, "imgFrame").sizeDelta = size;
    }

    /// <summary>Draws the frame with the sprite named, at the alpha given.</summary>
    public void SetFrame(string spriteName, float alpha)
    {
        Image frame = GameUtility.GetChildComponent<Image>(gameObject, "imgFrame");
        SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, spriteName, frame, (sprite) =>
        {
            frame.sprite = sprite;
            frame.color = new Color(frame.color.r, frame.color.g, frame.color.b, alpha);
        });
    }
}
