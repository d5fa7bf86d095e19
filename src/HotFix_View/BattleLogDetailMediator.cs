/*
 * Shows a popup comparing both players of one stored battle log. The constructor wires the close
 * button and starts loading the card_item prefab. A "BattleLogDetail.UPDATE_PLAYER_INFO"
 * notification while the popup is hidden calls Show, which first destroys earlier card instances.
 * Show then reads the arena code from PlayerPrefs and makes sure the prefab is loaded.
 * ShowPlayerInfo finds the matching entry in the proxy's Log_list and fills both player panels.
 * The window then pops in with a scale tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using HotFix_Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_View
{
    public class BattleLogDetailMediator : Mediator
    {
        public new const string NAME = "BattleLogDetailMediator";
        private GameObject _root;
        private GameObject _frmWindow;

        private LogProxy proxy;

        /// <summary>
        /// Arena code of the log to show, read in Show with long.Parse, so "battleLogCode" must
        /// hold an integer string.
        /// </summary>
        private long SelectCode;

        /// <summary>
        /// Null until the constructor's async load returns; Show loads it itself if it is still
        /// missing.
        /// </summary>
        private GameObject card_item;

        // 存储卡片实例
        private readonly List<GameObject> _card_gameObj_list = new List<GameObject>();
        
        private readonly string[] hero_skin_list = { "Templar", "Magic", "Demon" };

        public BattleLogDetailMediator(GameObject root) : base(NAME)
        {
            _root = root;
            _frmWindow = GameUtility.GetChild(root, "frmWindow").gameObject;

            proxy = (LogProxy) Facade.RetrieveProxy(LogProxy.NAME);
            
            // 关闭
            GameUtility.GetChildComponent<Button>(_frmWindow, "btnClose").onClick.AddListener(() =>
            {
                _root.SetActive(false);
            });
            
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "card_item", (prefab) =>
            {
                card_item = prefab;
            });
        }

        private void Show()
        {
            for (int i = 0; i < _card_gameObj_list.Count; i++)
            {
                Object.Destroy(_card_gameObj_list[i]);
            }
            SelectCode = long.Parse(PlayerPrefs.GetString("battleLogCode"));

            // If the first load has not returned yet, a second load is issued and the panels are
            // filled from its callback.
            if (card_item == null)
            {
                SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "card_item", (prefab) =>
                {
                    card_item = prefab;
                    // 显示卡片
                    ShowPlayerInfo();
                });
            }
            else
            {
                ShowPlayerInfo();
            }
        }

        private void ShowPlayerInfo()
        {
            LogDetail _log_detail = null;
            // Takes the first log whose arena_code matches; if none matches, both panels keep
            // their previous contents.
            for (int i = 0; i < proxy.Log_list.Count; i++)
            {
                if (proxy.Log_list[i].arena_code == SelectCode)
                {
                    _log_detail = proxy.Log_list[i];
                    break;
                }
            }
            if (_log_detail != null)
            {
                GameObject pnl1 = _frmWindow.transform.Find("player1").gameObject;
                GameObject pnl2 = _frmWindow.transform.Find("player2").gameObject;
                SetPlayerPnl(pnl1, _log_detail.player, _log_detail.troop_idx,_log_detail.cards);
                SetPlayerPnl(pnl2, _log_detail.d_player, _log_detail.d_troop_idx,_log_detail.d_cards);
                LadderAdUtils.Set(pnl1.transform.Find("imgLadder"),_log_detail.player.ArenaLadder, _log_detail.ad_idx, _log_detail.ranking);
                LadderAdUtils.Set(pnl2.transform.Find("imgLadder"),_log_detail.d_player.ArenaLadder, _log_detail.d_ad_idx, _log_detail.d_ranking);
                // A win value of exactly 1 shows the first player's badge; any other value, such
                // as 0, shows the second player's.
                if (_log_detail.win == 1)
                {
                    GameUtility.GetChildComponent<Image>(pnl1, "imgWin").gameObject.SetActive(true);
                    GameUtility.GetChildComponent<Image>(pnl1, "imgWin").SetNativeSize();
                    GameUtility.GetChildComponent<Image>(pnl2, "imgWin").gameObject.SetActive(false);
                }
                else
                {
                    GameUtility.GetChildComponent<Image>(pnl1, "imgWin").gameObject.SetActive(false);
                    GameUtility.GetChildComponent<Image>(pnl2, "imgWin").gameObject.SetActive(true);
                    GameUtility.GetChildComponent<Image>(pnl2, "imgWin").SetNativeSize();
                }
            }
        }
        
        /// <summary>
        /// cards is a JSON array of three-element arrays, each read in reverse order: [[5,2,101]]
        /// becomes new Card(101, 2, 5). card_item must already be loaded, which Show ensures.
        /// </summary>
        private void SetPlayerPnl(GameObject Pnl, PlayerDetail player, int troop_idx, string cards="")
        {
            PlayerHeadUtils.Set(Pnl,player.Head.ToString(), player.Frame.ToString());
            GameUtility.GetChildComponent<Text>(Pnl, "lblName").text = player.Name;
            GameUtility.GetChildComponent<Text>(Pnl, "lblName").color = ConfigDataUtils.Instance().GetVipNameColor(player.BVip == 1);
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_type_" + troop_idx, Pnl, (sprite) =>
            {
                if (Pnl != null)
                {
                    GameUtility.GetChildComponent<Image>(Pnl, "imgTroop").sprite = sprite;
                }
            });
            // 初始化卡片
            GameObject gameobj_content = Pnl.transform.Find("itemList/Viewport/Content").gameObject;

            if (cards != null && cards != "")
            {
                // Only JsonReaderException is caught, and cards built before the error stay in
                // place. Other exceptions propagate, such as an element that is not an array or a
                // value that is not an integer.
                try
                {
                    JArray card_list = JArray.Parse(cards);
                    for (int i = 0; i < card_list.Count; i++)
                    {
                        JArray card_item_list = card_list[i] as JArray;
                        Card card = new Card(int.Parse(card_item_list[2].ToString()), int.Parse(card_item_list[1].ToString()),
                            int.Parse(card_item_list[0].ToString()));

                        GameObject new_item = Object.Instantiate(card_item);
                        GameObject item_card = new_item.transform.Find("cardPnl").gameObject;
                        item_card.name = "card_id_" + card._base.cardId;
                        CardPnlSetUtils.Set(item_card, card, card.Amount);

                        // 缩放
                        new_item.transform.localScale = Vector3.one * 1.15f;

                        // With worldPositionStays false, the 1.15 local scale set above survives
                        // parenting.
                        new_item.GetComponent<Transform>().SetParent(gameobj_content.transform, false);
                
                        _card_gameObj_list.Add(new_item);
                    }
                }
                catch (JsonReaderException)
                {
                    Debug.Log("cards 不是有效的json : " + cards);
                }
            }
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> notificationList = new List<string>();
            notificationList.Add("BattleLogDetail.UPDATE_PLAYER_INFO");
            return notificationList;
        }
        
        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "BattleLogDetail.UPDATE_PLAYER_INFO":       // 更新玩家信息
                    // A popup that is already open is neither rebuilt nor re-animated by repeated
                    // notifications.
                    if (!_root.activeSelf)
                    {
                        Show();
                        _root.SetActive(true);
                        // Grows from 0.1 to 1.01 in 0.2 seconds with OutBack, then settles to 1 in
                        // 0.1 seconds.
                        _frmWindow.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                        _frmWindow.GetComponent<RectTransform>().DOScale(new Vector3(1.01f, 1.01f, 1.01f), 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            _frmWindow.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.1f).SetEase(Ease.OutBack);
                        });
                    }
                    break;
                default:
                    return;
            }
        }
        
        public override void OnRemove()
        {
            // Clears the global pause flag when this mediator is unregistered.
            GameData.g_bPause = false;
        }
    }
}
