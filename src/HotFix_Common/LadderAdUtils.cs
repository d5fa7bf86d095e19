/*
 * Sets up a ladder panel for a ladder number. It loads the ladder sprite, which is named after
 * that number. It loads the matching "t_" title image only when that title object exists and is
 * active. It shows the ranking label only in one case, and it always hides the ad image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_Common
{
    public class LadderAdUtils
    {
        public LadderAdUtils() { }


        public static void Set(Transform pnl_transform, int _ladder, int arena_all_win, int ranking)
        {

            // Ladder 5 loads the sprite named "5". SetNativeSize then sizes the image to fit it.
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, _ladder.ToString(), pnl_transform, (sprite) =>
            {
                if (pnl_transform)
                {
                    var _img = pnl_transform.Find("imgLadder").GetComponent<Image>();
                    _img.sprite = sprite;
                    _img.SetNativeSize();
                }
            });

            var imgLadderTitle_tf = pnl_transform.transform.Find("imgLadderTitle");
            // The title is skipped when it is missing or hidden, so no load is started for it.
            if (imgLadderTitle_tf && imgLadderTitle_tf.gameObject.activeSelf)
            {
                SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "t_" + _ladder.ToString(), imgLadderTitle_tf, (sprite) =>
                {
                    imgLadderTitle_tf.GetComponent<Image>().sprite = sprite;
                    imgLadderTitle_tf.GetComponent<Image>().SetNativeSize();
                    // Tells the locale component the new name, "t_5" for ladder 5, so that it
                    // refers to the same image.
                    imgLadderTitle_tf.GetComponent<LocaleForStaticImage>().UpdateImageName("t_" + _ladder.ToString());
                });
            }


            // The ranking number is shown only for ladder 13 and only for ranks 1 to 100. A rank
            // of 0 or 101 hides the label.
            if (ranking > 0 && ranking <= 100 && _ladder == 13)
            {
                pnl_transform.Find("imgLadder/lblRanking").GetComponent<Text>().gameObject.SetActive(true);
                pnl_transform.Find("imgLadder/lblRanking").GetComponent<Text>().text = ranking.ToString();
            }
            else
            {
                pnl_transform.Find("imgLadder/lblRanking").GetComponent<Text>().gameObject.SetActive(false);
            }


            var val = ConfigDataUtils.Instance().GetVal("adventure_level") as object[];
            for (int k = 0; k < val.Length; k++)
            {
                if (arena_all_win < int.Parse(val[k].ToString()))
                {
                    break;
                }
            }

            //广告默认关闭
            pnl_transform.Find("imgAd").GetComponent<Image>().gameObject.SetActive(false);
        }

    }

}
