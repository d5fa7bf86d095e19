using UnityEngine;
using UnityEngine.UI;

/// <summary>One reward on the battle-win screen: an icon ("imgItem") and its amount ("lblAmount").</summary>
public class BattleGetItemView : MonoBehaviour
{
    /// <summary>
    /// Shows the item icon with its amount. nativeSize keeps the icon's own size; signed shows the
    /// amount as a change ("+2", "-1") rather than a count ("x 2").
    /// </summary>
    public void ShowItem(string icon, int amount, bool nativeSize = false, bool signed = false)
    {
        Image image = transform.Find("imgItem").GetComponent<Image>();
        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, icon, image, (sprite) =>
        {
            image.sprite = sprite;
            if (nativeSize)
            {
                image.SetNativeSize();
            }
        });
        string text = signed ? (amount >= 0 ? "+" + amount : amount.ToString()) : "x " + amount;
        transform.Find("lblAmount").GetComponent<Text>().text = text;
    }
}
