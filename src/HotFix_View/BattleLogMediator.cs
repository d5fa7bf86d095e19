/*
 * Runs the two-tab battle log screen. Page 1 asks LogProxy for the player's battle log, and page 2
 * asks for the log show list. The last chosen tab is kept in PlayerPrefs under BattleLogScene and
 * restored when the mediator is built. When LogProxy reports success, Show clears the old rows and
 * loads the battlelog_item prefab, and the ShowLog coroutine adds one row per LogDetail, one per
 * frame. A row's Look button requests a replay, whose reply is parsed into a GameInitPacket and
 * started through UDPManager. Its Detail button hands the arena code to the detail mediator
 * registered on the child canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using Packet;
using AMF;
using Func_Opt;
using HotFix_Common;

namespace HotFix_View
{
    public class BattleLogMediator : Mediator
    {
        public new const string NAME = "BattleLogMediator";
        private List<GameObject> ItemViewList = new List<GameObject>();
        private LogProxy proxy;
        private List<LogDetail> item_list;
        private GameObject _root;
        private RoleProxy role_proxy;
        /// <summary>
        /// This is the text colour of the selected tab label. UnSelectedColor, 17, 223 and 253 out
        /// of 255, marks the other tab.
        /// </summary>
        private static Color SelectedColor = Color.white;
        private static Color UnSelectedColor = new Color(17f / 255f, 223f / 255f, 253f / 255f);
        /// <summary>
        /// Holds the tab currently shown: 0 before the first ChangeBtn, then 1 for the battle log
        /// or 2 for the log show. ShowLog fills in the date only when it is 1.
        /// </summary>
        private int select_type_ = 0;
        private Button select_type_btn_;
        private Coroutine m_coroutine;
        private bool bRemove = false;
        /// <summary>
        /// This flag is set by the first Look click on any row and is never cleared here. Later
        /// Look clicks on this screen send no further replay request.
        /// </summary>
        private bool bButtonClick = false;
        private BattleLogDetailMediator _battleLogDetail;

        public BattleLogMediator(GameObject root) : base(NAME)
        {
            _root = root;
            var Button = GameUtility.GetChildComponent<Button>(root, "topPlane/btnClose");
            Button.onClick.AddListener(delegate ()
            {
                GameUtility.UnloadScene("BattleLogScene");
            });
            proxy = Facade.RetrieveProxy(LogProxy.NAME) as LogProxy;
            role_proxy = Facade.RetrieveProxy(RoleProxy.NAME) as RoleProxy;

            // Any stored value other than the exact string BattleLogScene, including a missing
            // key, opens page 2. Page 2's button stores BattleLogCScene, so that choice lasts
            // until page 1 is pressed again.
            if (PlayerPrefs.GetString("BattleLogScene") == "BattleLogScene")
            {
                ChangeBtn(1);
                GameUtility.GetChildComponent<TabGroupSelectedLine>(root, "btnTypePnl").ShowLine(0);
                proxy.getBallteLog();
            }
            else
            {
                ChangeBtn(2);
                GameUtility.GetChildComponent<TabGroupSelectedLine>(root, "btnTypePnl").ShowLine(1);
                proxy.getLogShow();
            }

            GameUtility.GetChildComponent<Button>(root, "btnTypePnl/btnPage1").onClick.AddListener(delegate ()
            {
                PlayerPrefs.SetString("BattleLogScene", "BattleLogScene");
                ChangeBtn(1);
                proxy.getBallteLog();
            });

            GameUtility.GetChildComponent<Button>(root, "btnTypePnl/btnPage2").onClick.AddListener(delegate ()
            {
                PlayerPrefs.SetString("BattleLogScene", "BattleLogCScene");
                // Each press of page 2 also stores the current time from ConfigDataUtils, as a
                // string, under BattleLogShowStamp.
                PlayerPrefs.SetString("BattleLogShowStamp",ConfigDataUtils.Instance().GetNowTime().ToString());
                ChangeBtn(2);
                proxy.getLogShow();
            });

            // The detail canvas is optional. When it is present, it is hidden and given its own
            // BattleLogDetailMediator, which is registered with the facade here and removed in
            // OnRemove.
            Transform _battleLogDetailCanvasTransform = _root.transform.Find("BattleLogDetailCanvas");
            if(_battleLogDetailCanvasTransform!=null)
            {
                _battleLogDetail=new BattleLogDetailMediator(_battleLogDetailCanvasTransform.gameObject);
                _battleLogDetailCanvasTransform.gameObject.SetActive(false);
                this.Facade.RegisterMediator(_battleLogDetail);
            }
        }

        /// <summary>
        /// Recolours the tab labels only when the tab really changes. The old button's label gets
        /// UnSelectedColor, and a positive type looks up btnTypePnl/btnPage plus the type and gives
        /// that label SelectedColor. For example, ChangeBtn(2) after ChangeBtn(1) dims btnPage1 and
        /// lights btnPage2, while a repeated ChangeBtn(2) does nothing. The TabGroupSelectedLine is
        /// set separately, in the constructor only.
        /// </summary>
        private void ChangeBtn(int type)
        {
            if (select_type_ != type)
            {
                select_type_ = type;

                if (select_type_btn_ != null)
                {
                    GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "btnTypePnl/" + select_type_btn_.name + "/Image").color = UnSelectedColor;
                }

                if (select_type_ > 0)
                {
                    select_type_btn_ = GameUtility.GetChildComponent<Button>(_root, "btnTypePnl/btnPage" + select_type_);
                    GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "btnTypePnl/" + select_type_btn_.name + "/Image").color = SelectedColor;
                }
                else
                {
                    select_type_btn_ = null;
                }
            }
        }

        /// <summary>
        /// Both success notifications call this method. It reads proxy.Log_list at that moment, so
        /// it shows whichever list LogProxy stored last. It shows imgTipNull only when that list is
        /// empty.
        /// </summary>
        void Show()
        {
            for (int i = 0; i < ItemViewList.Count; i++)
            {
                UnityEngine.Object.Destroy(ItemViewList[i]);
            }
            // Old rows are destroyed and the list is replaced before a new build starts, so a tab
            // switch shows no rows from the previous list.
            ItemViewList = new List<GameObject>();
            item_list = proxy.Log_list;
            if(item_list.Count>0)
            {
                GameUtility.GetChildComponent<Image>(_root, "imgTipNull").gameObject.SetActive(false);
            }
            else
            {
                GameUtility.GetChildComponent<Image>(_root, "imgTipNull").gameObject.SetActive(true);
            }
            // Stops a build that is still running, so two coroutines never add rows to the same
            // content at once. A load asked for while another is pending starts no second build:
            // the first builds the newest list.
            if (m_coroutine != null)
            {
                CoroutineManager.StopCoroutine(m_coroutine);
                m_coroutine = null;
            }
            SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "battlelog_item", delegate (GameObject item)
            {
                if (m_coroutine == null)
                {
                    m_coroutine = CoroutineManager.DoCoroutine(ShowLog(item));
                }
            });
        }

        /// <summary>
        /// Builds one row per LogDetail under itemList/Viewport/Content and yields a frame after
        /// each row, so a long list is spread over many frames. It reads the item_list captured by
        /// Show. The prefab passed in is only a template that is cloned once per row.
        /// </summary>
        IEnumerator ShowLog(GameObject item)
        {
            if (bRemove) yield break;
            var parent = _root.transform.Find("itemList/Viewport/Content").gameObject;
            for (int i = 0; i < item_list.Count; i++)
            {
                LogDetail newitem = item_list[i];
                var clone = GameObject.Instantiate(item);
                var actionPnl = clone.transform.Find("ActionPnl").gameObject;
                var player1 = actionPnl.transform.Find("detail/player1").gameObject;
                var player2 = actionPnl.transform.Find("detail/player2").gameObject;
                // player, troop_idx, ad_idx and ranking fill the left panel; the fields with a d_
                // prefix fill the right panel.
                SetPlayerPnl(player1, newitem.player, newitem.troop_idx);
                SetPlayerPnl(player2, newitem.d_player, newitem.d_troop_idx);
                LadderAdUtils.Set(player1.transform.Find("imgLadder"), newitem.player.ArenaLadder, newitem.ad_idx, newitem.ranking);
                LadderAdUtils.Set(player2.transform.Find("imgLadder"), newitem.d_player.ArenaLadder, newitem.d_ad_idx, newitem.d_ranking);
                //胜负
                if (newitem.win == 1)
                {
                    GameUtility.GetChildComponent<Image>(player1, "imgWin").gameObject.SetActive(true);
                    GameUtility.GetChildComponent<Image>(player1, "imgWin").SetNativeSize();
                    GameUtility.GetChildComponent<Image>(player2, "imgWin").gameObject.SetActive(false);
                }
                else
                {
                    GameUtility.GetChildComponent<Image>(player1, "imgWin").gameObject.SetActive(false);
                    GameUtility.GetChildComponent<Image>(player2, "imgWin").gameObject.SetActive(true);
                    GameUtility.GetChildComponent<Image>(player2, "imgWin").SetNativeSize();
                }

                //对战时间
                string stampStr = "";
                if (select_type_ == 1)
                {
                    stampStr = newitem.stamp;
                }

                GameUtility.GetChildComponent<TextMeshProUGUI>(actionPnl, "detail/lblDate").text = stampStr;

                //对战时长
                int m = 0, s = 0;
                // timeFrame is split into minutes and two-digit seconds. For example, 125 gives
                // 2:05 and 600 gives 10:00, while zero or a negative value gives 0:00.
                if (newitem.timeFrame > 0)
                {
                    m = Mathf.FloorToInt(newitem.timeFrame / 60);
                    s = newitem.timeFrame % 60;
                    if (s < 10)
                    {
                        GameUtility.GetChildComponent<TextMeshProUGUI>(actionPnl, "detail/lblTime").text = m + ":0" + s;
                    }
                    else
                        GameUtility.GetChildComponent<TextMeshProUGUI>(actionPnl, "detail/lblTime").text = m + ":" + s;
                }
                else
                {
                    GameUtility.GetChildComponent<TextMeshProUGUI>(actionPnl, "detail/lblTime").text = "0:00";
                }
                // The listener captures this row's newitem, so each button requests its own
                // arena_code.
                GameUtility.GetChildComponent<Button>(actionPnl, "btnLook").onClick.AddListener(delegate ()
                {
                    if (!bButtonClick)
                    {
                        bButtonClick = true;
                        proxy.fightLogResult(newitem.arena_code);
                    }
                });

                GameUtility.GetChildComponent<Button>(actionPnl, "btnDetail").onClick.AddListener(delegate ()
                {
                    // The arena code reaches the detail view through the PlayerPrefs key
                    // battleLogCode; the notification itself is sent without a body.
                    PlayerPrefs.SetString("battleLogCode",newitem.arena_code.ToString());
                    SendNotification("BattleLogDetail.UPDATE_PLAYER_INFO");
                });
  
                // Passing false for worldPositionStays keeps the prefab's local layout inside the
                // scroll content.
                clone.transform.SetParent(parent.transform, false);
                ItemViewList.Add(clone);
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Fills one player side of a row. Clicking the panel opens that player's arena record by
        /// GUID, the head and frame are set, and the name is coloured by whether BVip is 1. The
        /// troop sprite card_type_ plus troop_idx loads asynchronously.
        /// </summary>
        void SetPlayerPnl(GameObject Pnl, PlayerDetail player, int troop_idx)
        {
            Pnl.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                ArenaRecordUtils.Instance.Show(_root.transform, player.GUID);
            });

            PlayerHeadUtils.Set(Pnl, player.Head.ToString(), player.Frame.ToString());
            GameUtility.GetChildComponent<Text>(Pnl, "lblName").text = player.Name;
            GameUtility.GetChildComponent<Text>(Pnl, "lblName").color = ConfigDataUtils.Instance().GetVipNameColor(player.BVip == 1);
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "card_type_" + troop_idx, Pnl, delegate (Sprite sprite)
            {
                // The sprite arrives later, and by then a new Show may have destroyed the row.
                // Unity's null check on a destroyed object skips the update in that case.
                if (Pnl != null)
                {
                    GameUtility.GetChildComponent<Image>(Pnl, "imgTroop").sprite = sprite;
                }
            }, ".png");
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> interests = new List<string>();
            interests.Add("LOG_GET_BATTLE_SUCCESS");
            interests.Add("LOG_GET_BATTLE_RESULT_SUCCESS");
            interests.Add("LOG_GET_BATTLE_SHOW_SUCCESS");
            return interests;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "LOG_GET_BATTLE_SUCCESS":
                    {
                        Show();
                        break;
                    }
                case "LOG_GET_BATTLE_RESULT_SUCCESS":
                    {
                        // The reply's data field carries the replay as hex text. It is turned into
                        // bytes and parsed as a GameInitPacket, which UDPManager starts with
                        // player id 0. The battle scene and the 1v1 loading scene then load.
                        AMFObject data = notification.Body as AMFObject;
                        GameInitPacket m_gameInitPacket = GameInitPacket.Parser.ParseFrom(strToToHexByte(data["data"].ToString()));
                        UDPManager.Instance.Init(0, m_gameInitPacket);
                        SimpleLoader.LoadScene("BattleScene");
                        SimpleLoader.LoadSceneAsync("Battle1V1LoadScene");

                        break;
                    }
                case "LOG_GET_BATTLE_SHOW_SUCCESS":
                    {
                        Show();
                        break;
                    }
            }
        }

        //字符串转16进制字节数组
        private static byte[] strToToHexByte(string hexString)
        {
            // Spaces are removed first. Each pair of characters is then read as one hexadecimal
            // byte, so "0A 1F" becomes the bytes 10 and 31. A character that is not a hex digit
            // makes Convert.ToByte throw.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }

        public override void OnRemove()
        {
            // Also unregisters the detail mediator, when there is one, stops a row build that is
            // running and sets bRemove, so a row build that has not started yet exits at once.
            if (_battleLogDetail != null)
            {
                Facade.RemoveMediator(_battleLogDetail.MediatorName);
            }
            CoroutineManager.StopCoroutine(m_coroutine);
            bRemove = true;

        }
    }
}
