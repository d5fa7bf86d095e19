/*
 * Shows another player's arena season record in a popup. The constructor hides dataPnl, asks
 * ArenaProxy for the record of ArenaRecordUtils.Instance.D_GUID and starts a scale-in tween. When
 * ARENA_GET_SEASON_RECORD_SUCCESS arrives, Show fills the player, current-season, best-season and
 * race fields. Only then does it make dataPnl visible. Clicking the root closes the popup by
 * destroying it and removing the mediator.
 */
using PureMVC.Patterns;
using AMF;
using Packet;
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Interfaces;
using System.Collections.Generic;
using DG.Tweening;
using HotFix_Common;
using TMPro;

namespace HotFix_View
{
    public class PlayerArenaRecordMediator : Mediator
    {
        public new const string NAME = "PlayerArenaRecordMediator";
        private ArenaProxy proxy;
        private GameObject dataPnl;
        private GameObject loadingPnl;
        private GameObject _root;

        public PlayerArenaRecordMediator(GameObject root) : base(NAME)
        {
            _root = root;
            dataPnl = _root.transform.Find("dataPnl").gameObject;
            loadingPnl = _root.transform.Find("loadingPnl").gameObject;
            dataPnl.SetActive(false);

            // The root object itself must carry a Button, and its click closes the popup.
            root.GetComponent<Button>().onClick.AddListener(delegate
            {
                GameObject.Destroy(root);
                base.Facade.RemoveMediator(NAME);
            });
            proxy = (ArenaProxy)this.Facade.RetrieveProxy("ArenaProxy");
            // The reply arrives later as a notification, so the panel stays hidden until
            // HandleNotification calls Show.
            proxy.GetSeasonRecordByGuid(ArenaRecordUtils.Instance.D_GUID);


            // Scales from 0.1 up to 1.41 in 0.2 s with OutBack, then settles to 1.4 in 0.1 s, 0.3
            // s in all.
            dataPnl.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            dataPnl.GetComponent<RectTransform>().DOScale(new Vector3(1.41f, 1.41f, 1.41f), 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                dataPnl.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f, 1.4f), 0.1f).SetEase(Ease.OutBack);
            });
        }


        private void Show(AMFObject record)
        {
            // Without an arena entry nothing is filled and dataPnl stays hidden; the role section
            // is optional and is skipped when absent.
            if (record.ContainsKey("arena"))
            {
                //更新段位信息
                ArenaDetail _arena = new ArenaDetail(record["arena"] as AMFObject);

                //更新玩家信息
                if (record.ContainsKey("role"))
                {
                    AMFObject _role = record["role"] as AMFObject;
                    
                    PlayerHeadUtils.Set(dataPnl, _role["head"].ToString(), _role["frame"].ToString(), 0);
                    // bVip is parsed as an int, and any non-zero value picks the VIP name color.
                    int _vip = int.Parse(_role["bVip"].ToString());
                    GameUtility.GetChildComponent<Text>(dataPnl, "lblName").color = ConfigDataUtils.Instance().GetVipNameColor(_vip != 0);
                    GameUtility.GetChildComponent<Text>(dataPnl, "lblName").text = _role["char_name"].ToString();
                    GameUtility.GetChildComponent<TextMeshProUGUI>(dataPnl, "advPnl/lblAd").text = _role["max_level"].ToString();

                    // Only type "2" gets the Type_Difficulty label with color index 1; any other
                    // value falls to Type_Simple with color index 0.
                    if (_role["type"].ToString() == "2")
                    {
                        GameUtility.GetChildComponent<Text>(dataPnl, "advPnl/lblType").text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "Type_Difficulty");
                        GameUtility.GetChildComponent<Text>(dataPnl, "advPnl/lblType").color = (Color)ColorUtils.AdventureTypeList[1];
                    }
                    else
                    {
                        GameUtility.GetChildComponent<Text>(dataPnl, "advPnl/lblType").text = LocaleManager.GetStringById(LocaleManager.SYSTEM, "AdventureMap", "Type_Simple");
                        GameUtility.GetChildComponent<Text>(dataPnl, "advPnl/lblType").color = (Color)ColorUtils.AdventureTypeList[0];
                    }
                }

                //当前赛季
                UpdateLadderPnl(dataPnl.transform.Find("nowPnl").gameObject, _arena.NowSeason.ArenaLadder, _arena.NowSeason.ArenaStars, _arena.NowSeason.Ranking, _arena.NowSeason.Ad_idx);
                //最佳赛季
                UpdateLadderPnl(dataPnl.transform.Find("bestPnl").gameObject, _arena.BestLadder, _arena.BestStars, _arena.BestRanking, _arena.NowSeason.Ad_idx);
                //boss阵容
                GameUtility.GetChildComponent<TextMeshProUGUI>(dataPnl, "bossPnl/lblRace").text = record["race"].ToString();
                // Activated last, after every field is filled.
                dataPnl.SetActive(true);
            }
        }

        /// <summary>
        /// Sets the ladder image through LadderAdUtils from ladder, idx and ranking, then writes
        /// the star count as text.
        /// </summary>
        private void UpdateLadderPnl(GameObject pnl, int _ladder, int _stars, int _ranking, int idx)
        {
            HotFix_Common.LadderAdUtils.Set(pnl.transform.Find("imgLadder"), _ladder, idx, _ranking);
            pnl.transform.Find("lblStars").GetComponent<TextMeshProUGUI>().text = _stars.ToString();
        }
        
        /// <summary>
        /// Only the season-record reply is subscribed to, and it is the sole trigger for Show.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string> {
                "ARENA_GET_SEASON_RECORD_SUCCESS"
            };

            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            if (notification.Name == "ARENA_GET_SEASON_RECORD_SUCCESS")
            {
                AMFObject record = notification.Body as AMFObject;
                Show(record);
            }

        }
    }
}
