using Newtonsoft.Json.Linq;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a player's portrait: the head picture (from the head table's "icon", by head id) on an
/// image, and the portrait frame ("head_frame_" + frame key) on its child "imgFrame".
/// </summary>
public static class PlayerHeadUtils
{
    public const string FramePrefix = "head_frame_";

    /// <summary>Draws the portrait on panel's "imgHead".</summary>
    public static void Set(GameObject panel, string head, string frame, int nativeSize = 1)
    {
        SetHead(GameUtility.GetChildComponent<Image>(panel, "imgHead"), head, frame, nativeSize);
    }

    /// <summary>
    /// Sets the head picture when head is given and the frame when frame is given; nativeSize 1
    /// sizes them to their pictures, 0 keeps the layout's size.
    /// </summary>
    public static void SetHead(Image image, string head, string frame, int nativeSize = 1)
    {
        if (!string.IsNullOrEmpty(head))
        {
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesHead, HeadIcon(head), image, (sprite) =>
            {
                image.sprite = sprite;
                if (nativeSize == 1)
                {
                    image.SetNativeSize();
                }
            });
        }
        if (!string.IsNullOrEmpty(frame))
        {
            Image frameImage = GameUtility.GetChildComponent<Image>(image.gameObject, "imgFrame");
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesHead, FramePrefix + frame, frameImage, (sprite) =>
            {
                frameImage.sprite = sprite;
                if (nativeSize == 1)
                {
                    frameImage.SetNativeSize();
                }
            });
        }
    }

    /// <summary>The picture of head id head: its "icon" in the head table, or "head_" + id before the table is read.</summary>
    static string HeadIcon(string head)
    {
        HotFix_Common.RoleProxy roleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as HotFix_Common.RoleProxy;
        if (roleProxy != null && roleProxy.Data != null && int.TryParse(head, out int id))
        {
            JObject data = roleProxy.Data.GetHeadObj(id);
            if (data != null)
            {
                return data.Value<string>("icon");
            }
        }
        return "head_" + head;
    }
}
