/*
 * Builds the 3v3 result screen. It hides all five slots on each side and sizes the team panels to
 * the player count. Each scored player then gets a slot with a LogResult3V3PlayerView holding
 * their score. The local player's result picks the win or lose image and is reported to
 * ArenaProxy. The close button first lets GetItemManager show something, and Close returns to the
 * main and multiplayer scenes.
 */
using HotFix_Common;
using Packet;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    /// <summary>
    /// 3V3结算界面
    /// </summary>
    public class Battle3V3ResultMediator : Mediator
    {
        public new const string NAME = "Battle3V3ResultMediator";

        /// <summary>
        /// Result banner; its position depends on the player count and its sprite on the local
        /// player's result.
        /// </summary>
        Image imgResult;

        public Battle3V3ResultMediator(GameObject root) : base(NAME)
        {
            GameObject myTeam = GameUtility.GetChild(root, "my_team").gameObject;
            GameObject dTeam = GameUtility.GetChild(root, "d_team").gameObject;
            // Next free slot on each side, one-based to match the slot names; each stops being
            // used after 5.
            int myIdx = 1;
            int dIdx = 1;
            imgResult = GameUtility.GetChildComponent<Image>(root, "imgResult");
            // All ten slots start hidden, and only the ones given a player are shown again below.
            for (int i = 1; i < 6; i++)
            {
                GameUtility.GetChild(myTeam, "3v3_result_my_item" + i.ToString()).gameObject.SetActive(false);
                GameUtility.GetChild(dTeam, "3v3_result_d_item" + i.ToString()).gameObject.SetActive(false);
            }
            if (UDPManager.Instance.gameInitPacket != null)
            {
                // 4 players: team panels 190 tall, with the result image at y 140.
                if (UDPManager.Instance.gameInitPacket.Players.Count == 4)
                {
                    imgResult.transform.GetComponent<RectTransform>().localPosition = new Vector2(0,140);
                    root.transform.Find("my_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,190);
                    root.transform.Find("d_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,190);
                }
                else if (UDPManager.Instance.gameInitPacket.Players.Count == 6)
                {
                    // 6 players: team panels 270 tall, with the result image at y 150.
                    imgResult.transform.GetComponent<RectTransform>().localPosition = new Vector2(0,150);
                    root.transform.Find("my_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,270);
                    root.transform.Find("d_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,270);
                }
                else
                {
                    // The integer division happens before the float conversion. For 8 players,
                    // (2)/2*80 = 80, giving a height of 350. For 5 players, -1/2 truncates to 0,
                    // giving 270; for 2 players, -2*80 = -160, giving 110.
                    float my_h = (UDPManager.Instance.gameInitPacket.Players.Count - 6) / 2 * 80;
                    root.transform.Find("my_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,270 + my_h);
                    root.transform.Find("d_team").GetComponent<RectTransform>().sizeDelta= new Vector2(460,270 + my_h);
                    imgResult.transform.GetComponent<RectTransform>().localPosition = new Vector2(0, 140+74);
                }
                for (int i = 0; i < UDPManager.Instance.gameInitPacket.Players.Count; i++)
                {
                    PlayerPacket player = UDPManager.Instance.gameInitPacket.Players[i];
                    // Players without a score entry get no slot.
                    GameResultPacket.Types.PlayerScorePacket player_score = UDPManager.Instance.GetPlayerScore(player.PlayerId);
                    if (player_score != null)
                    {
                        LogResult3V3PlayerView logResult3V3PlayerView = null;
                        // Team 1 fills my_team and team 2 fills d_team, each in packet order and
                        // up to five players; any other team value is skipped.
                        if (player.Team == 1)
                        {
                            if (myIdx < 6)
                            {
                                var item = GameUtility.GetChild(myTeam, "3v3_result_my_item" + myIdx.ToString());
                                logResult3V3PlayerView=item.gameObject.AddComponent<LogResult3V3PlayerView>();
                                item.gameObject.SetActive(true);
                                logResult3V3PlayerView.playerScorePacket = player_score;
                                myIdx++;
                            }
                        }
                        else if (player.Team == 2)
                        {
                            if (dIdx < 6)
                            {
                                var item = GameUtility.GetChild(dTeam, "3v3_result_d_item" + dIdx.ToString());
                                logResult3V3PlayerView = item.gameObject.AddComponent<LogResult3V3PlayerView>();
                                item.gameObject.SetActive(true);
                                logResult3V3PlayerView.playerScorePacket = player_score;
                                dIdx++;
                            }
                        }
                    }
                }
            }

            // Finds the local player's score, reports it and sets the image, then stops at the
            // first match; if there is no match, the banner keeps its default sprite.
            for (int i = 0; i < UDPManager.Instance.GameResult.Scores.Count; i++)
            {
                GameResultPacket.Types.PlayerScorePacket packet = UDPManager.Instance.GameResult.Scores[i];
                if (UDPManager.Instance.PlayerId == packet.PlayerId)
                {
                    ArenaProxy proxy = (ArenaProxy)Facade.RetrieveProxy("ArenaProxy");
                    proxy.Get3v3WinRewards(packet.Win);
                    // A Win value of 1 shows the win image; any other value shows the lose image.
                    if (packet.Win==1)
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages, "bt_result_win",imgResult, (Sprite sprite) => {
                            imgResult.sprite = sprite;
                        },".png");
                    }
                    else
                    {
                        SimpleLoader.LoadSpriteAsync(ABManager.LocaleImages,"bt_result_lose",imgResult, (Sprite sprite) => {
                            imgResult.sprite = sprite;
                        }, ".png");
                    }
                    break;
                }
            }
            GameUtility.GetChildComponent<Button>(root, "btnClose").onClick.AddListener(() =>
            {
                // If show returns true, Close is passed in as its callback and is not called here;
                // otherwise the screen closes straight away.
                if (!GetItemManager.Instance.show(null, Close))
                {
                    Close();
                }
            });
        }

        void Close()
        {
            // mainScene replaces all loaded scenes, then MultiplayerScene is added on top
            // asynchronously.
            SimpleLoader.LoadScene("mainScene", LoadSceneMode.Single);
            PlayerPrefs.SetInt("IsFromQuest", 0);
            SimpleLoader.LoadSceneAsync("MultiplayerScene", null, LoadSceneMode.Additive, false);
        }

        /// <summary>
        /// No notifications are handled; the screen is driven only by its close button.
        /// </summary>
        public override IList<string> ListNotificationInterests()
        {
            IList<string> retVal = new List<string>();
            return retVal;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
               
                default:
                    break;
            }
        }
    }
}
