/*
 * Fills the arena record screen once, in the constructor, from ArenaProxy data: three ladder
 * panels (current season, best, last season), the current season's win rate, match and win counts,
 * and the days left until the next season boundary on the 15th of a month. The close button
 * unloads ArenaRecordScene. No notification names are listed, so nothing refreshes the screen
 * after it is built.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using HotFix_Common;

namespace HotFix_View
{
    //战局结算
    public class ArenaRecordMediator : Mediator
    {
        public new const string NAME = "ArenaRecordMediator";
        /// <summary>
        /// Fetched from the facade in the constructor and read only there; ArenaProxy must already
        /// be registered, or the cast yields null and the first panel update throws.
        /// </summary>
        private ArenaProxy proxy;

        private GameObject _root;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArenaRecordMediator"/> class.
        /// </summary>
        /// <param name="root">The view root.</param>
        public ArenaRecordMediator(GameObject root) : base(NAME)
        {
            _root = root;


            root.GetChildComponent<Button>("btnClose").onClick.AddListener(() => { GameUtility.UnloadScene("ArenaRecordScene"); });

            proxy = Facade.RetrieveProxy(ArenaProxy.NAME) as ArenaProxy;
            // All three panels get proxy.Data.AllWin as ad_idx; only ladder, stars and ranking
            // differ between them.
            UpdateLadderPnl(_root.transform.Find("nowPnl").gameObject, proxy.Data.NowSeason.ArenaLadder, proxy.Data.NowSeason.ArenaStars, proxy.Data.NowSeason.Ranking, proxy.Data.AllWin);
            UpdateLadderPnl(_root.transform.Find("bestPnl").gameObject, proxy.Data.BestLadder, proxy.Data.BestStars, proxy.Data.BestRanking, proxy.Data.AllWin);
            UpdateLadderPnl(_root.transform.Find("lastPnl").gameObject, proxy.Data.LastSeason.ArenaLadder, proxy.Data.LastSeason.ArenaStars, proxy.Data.LastSeason.Ranking, proxy.Data.AllWin);
            


            if(proxy.Data.NowSeason.Times != 0)
            {
                // Math.Round defaults to rounding halves to even: 7 wins of 9 gives 77.78 and
                // shows "78%", while 1 win of 8 gives 12.5 and shows "12%".
                root.GetChildComponent<TextMeshProUGUI>("list/imgWinOdds/Text").text = (Math.Round((double)proxy.Data.NowSeason.Win / (double)proxy.Data.NowSeason.Times  * 100)).ToString() + "%"; //当前赛季胜场次/当前赛季总场次(四舍五入)
            }
            else
            {
                // With no matches played the division would be by zero, so a fixed value is shown.
                root.GetChildComponent<TextMeshProUGUI>("list/imgWinOdds/Text").text = "100%";
            }
            root.GetChildComponent<TextMeshProUGUI>("list/imgTimes/Text").text = proxy.Data.NowSeason.Times.ToString();              //当前赛季匹配场次
            root.GetChildComponent<TextMeshProUGUI>("list/imgWinTimes/Text").text = proxy.Data.NowSeason.Win.ToString();             //当前赛季获胜场次


            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime Now = dtStart.AddSeconds(ConfigDataUtils.Instance().GetNowTime());
            DateTime seasonEnd;
            // The boundary is the 15th at midnight: before the 15th it is this month's, from the
            // 15th on it is next month's. For example, the 10th at 10:00 yields the 15th of this
            // month, 4 days 14 hours away.
            if (Now.Day >= 15)
            {
                seasonEnd = Now.AddMonths(1);
                seasonEnd = Convert.ToDateTime(seasonEnd.ToString("yyyy-MM") + "-15");//赛季结束时间竞技场的下次赛季开始时间

            }
            else
            {
                seasonEnd = Convert.ToDateTime(Now.ToString("yyyy-MM") + "-15");//赛季结束时间竞技场的下次赛季开始时间
            }
            TimeSpan ts = seasonEnd - Now;

            Text lbl_lblTime = _root.GetChildComponent<UnityEngine.UI.Text>("lblTime");
            // Days drops the partial day, so 4 days 14 hours shows 5.
            lbl_lblTime.text = (ts.Days+1).ToString();
            // Only "ar-eg" moves the label to x=566; every other locale uses x=793, and y is kept
            // in both.
            if (LocaleManager.GetCurrentLocale() == "ar-eg")
            {
                lbl_lblTime.GetComponent<RectTransform>().localPosition = new Vector2(566, lbl_lblTime.GetComponent<RectTransform>().localPosition.y);
            }
            else
            {
                lbl_lblTime.GetComponent<RectTransform>().localPosition = new Vector2(793, lbl_lblTime.GetComponent<RectTransform>().localPosition.y);
            }
            
        }

        /// <summary>
        /// LadderAdUtils.Set draws the imgLadder child from ladder, ad_idx and ranking; lblStars
        /// shows the count with an x prefix, so 3 stars reads "x3".
        /// </summary>
        void UpdateLadderPnl(GameObject pnl, int _ladder, int _stars, int _ranking,int ad_idx)
        {
            LadderAdUtils.Set(pnl.transform.Find("imgLadder"), _ladder, ad_idx, _ranking);
            pnl.transform.Find("lblStars").GetComponent<TextMeshProUGUI>().text = "x" + _stars.ToString();
        }

        /// <summary>
        /// 页面循环：监听消息
        /// </summary>
        /// <returns>The notification interests.</returns>
        public override IList<string> ListNotificationInterests()
        {
            List<string> result = new List<string> { };
            return result;
        }

        /// <summary>
        /// 返回消息内容
        /// </summary>
        /// <param name="notification">Notification.</param>
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                  
            }
        }
    }
}
