/*
 * Fills a card panel from a Card: the name label and glow colour are set at once, and the head,
 * energy, level and background sprites are loaded asynchronously by name. Each load callback first
 * checks that the panel still exists, because it may have been destroyed before the sprite
 * arrived.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_Common
{
    public class CardPnlSetUtils
    {
        public CardPnlSetUtils() { }

        public static void Set(GameObject pnl, Card _card, int ShowAmount)
        {

            // The card type is one-based, but GlowList is zero-based: a type of 1 reads
            // GlowList[0].
            int _type = (int)_card._base.cardType - 1;

            //名字
            pnl.transform.Find("lblName").GetComponent<LocaleForCardName>().SetCard(_card.Card_id, ShowAmount);

            //发光
            pnl.transform.Find("Mask/Glow").GetComponent<Image>().color = ColorUtils.GlowList[_type];

            //图片
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesCard, _card.Card_id.ToString(), pnl, (sprite) =>
            {
                // A destroyed Unity object compares as false, so the sprite is dropped rather than
                // written into a panel that is gone.
                if (pnl)
                {
                    pnl.transform.Find("Mask/imgHead").GetComponent<Image>().sprite = sprite;
                }
            });

            //能量
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_energy_" + _card._base.cardEnergy.ToString(), pnl, (sprite) =>
            {
                if (pnl)
                {
                    pnl.transform.Find("imgEnergy").GetComponent<Image>().sprite = sprite;
                }
            });

            //星星
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_level_di_" + _card.Level.ToString(), pnl, (sprite) =>
            {
                if (pnl)
                {
                    pnl.transform.Find("imgLevel").GetComponent<Image>().sprite = sprite;
                }
            });

            //背景
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_bg_" + ((int)_card._base.cardType).ToString(), pnl, (sprite) =>
            {
                if (pnl)
                {
                    pnl.transform.Find("imgBg").GetComponent<Image>().sprite = sprite;
                }
            });
        }

    }

}
