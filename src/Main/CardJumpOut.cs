using HotFix_Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The opened chest after a ladder win: each tap brings out the next reward ("card" with its
/// "imgItem" icon and "lblAmount").
/// </summary>
public class CardJumpOut : MonoBehaviour
{
    List<RewardItem> rewards = new List<RewardItem>();
    int next;

    public void SetRewardsData(List<RewardItem> list)
    {
        rewards = list;
        next = 0;
        transform.Find("card").gameObject.SetActive(false);
    }

    /// <summary>Shows the next reward; true once every reward has been shown.</summary>
    public bool ShowNext()
    {
        if (next >= rewards.Count)
        {
            return true;
        }
        RewardItem reward = rewards[next++];
        GameObject card = transform.Find("card").gameObject;
        card.SetActive(true);
        Image icon = card.transform.Find("imgItem").GetComponent<Image>();
        SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, reward.icon, icon, (sprite) =>
        {
            icon.sprite = sprite;
        });
        card.transform.Find("lblAmount").GetComponent<Text>().text = "x " + reward.Amount;
        return false;
    }
}
