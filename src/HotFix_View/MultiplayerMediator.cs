/*
 * Runs the multiplayer lobby with three page tabs, each gated by a player level from the
 * multiplayer_open_level config. The constructor restores the last page from PlayerPrefs and locks
 * tabs above the player's level. It wires btnFast to open a race picker (SelectTroop) and
 * btnFriend to start directly. Both paths send MAINCHALLENGE_CHANGE_TYPE with a challenge type and
 * room for the page, save the page and send NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA. Show
 * keeps the tab highlight and btnFriend's visibility in step with _select_idx, and a two-step NPC
 * guide shows while checkNav(7) returns false.
 */
using AMF;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Packet;
using HotFix_Common;

namespace HotFix_View
{
    public class MultiplayerMediator : Mediator
    {
        public new const string NAME = "MultiplayerMediator";
        private GameObject root_;
        /// <summary>
        /// Minimum player level per page, indexed by page number minus one; entries are unboxed
        /// with (int), so they must hold boxed ints.
        /// </summary>
        private object[] _open_level_list;
        /// <summary>
        /// Current page, 1 to 3; page N maps to button btnPageN and to _open_level_list[N-1].
        /// </summary>
        private int _select_idx = 1;
        private Button _select_btn;
        private RoleProxy proxy;
        private GameObject SelectTroop;
        public MultiplayerMediator(GameObject root) : base(NAME)
        {
            this.root_ = root;
            GameUtility.GetChildComponent<Button>(root, "topPlane/btnClose").onClick.AddListener(delegate
            {
                // When the IsFromQuest preference is 1, the main view is told to switch to type 4
                // before the scene unloads.
                if (PlayerPrefs.GetInt("IsFromQuest") == 1)
                {
                    Facade.SendNotification("NOTIFICATION_MAIN_TYPE_CHANGE", 4);
                }
                GameUtility.UnloadScene("MultiplayerScene");
            });
            proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");

            // PlayerPrefs.GetInt returns 0 for a missing key, and anything below 1 is raised to 1,
            // so a first visit opens page 1.
            _select_idx = PlayerPrefs.GetInt("OpenMultiplaySceneType");
            if (_select_idx < 1)
            {
                _select_idx = 1;
            }
            _open_level_list = ConfigDataUtils.Instance().GetVal("multiplayer_open_level") as object[];
            if (_open_level_list == null)
            {
                // Without config every page opens at level 0, so no tab is locked.
                _open_level_list = new object[] { 0, 0, 0 };
            }
            for (int idx = 1; idx <= 3; idx++)
            {
                Button btn = root_.transform.Find("btnPage" + idx.ToString()).GetComponent<Button>();
                // BtnAddLockUtils is applied here, but the click listener below is still added,
                // and the level is checked again when btnFast or btnFriend is pressed.
                if (proxy.Data.info.Level < (int)_open_level_list[idx - 1])
                {
                    BtnAddLockUtils.AddLock(btn);
                }
                btn.onClick.AddListener(delegate
                {
                    // The page number is the last character of the button name, so btnPage2 gives
                    // 2; button names must end in a single digit.
                    int _id = int.Parse(btn.name.Substring(btn.name.Length - 1));
                    _select_idx = _id;
                    Show();
                });
            }
            GameUtility.GetChildComponent<Button>(root_, "btnFast").onClick.AddListener(delegate
            {
                // The level gate uses the page selected at click time, not the page that was
                // current when the listener was added.
                if (proxy.Data.info.Level >= (int)_open_level_list[_select_idx - 1])
                {
                    SelectTroop.SetActive(true);
                }
                else
                {
                    // The required level for the page is passed as the single argument of the
                    // localized format string.
                    AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "PlayerLevelOpen"), _open_level_list[_select_idx - 1]), "", "", true);
                }
            });
            GameUtility.GetChildComponent<Button>(root_, "btnFriend").onClick.AddListener(delegate
            {
                if (proxy.Data.info.Level >= (int)_open_level_list[_select_idx - 1])
                {
                    // Direct start: page 1 uses a FREE challenge and pages 2 and 3 RANKED; the
                    // page is saved so the next visit reopens it.
                    switch (_select_idx)
                    {
                        case 1:
                            SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.FREE, RoomType.ARENA_DESKTOP_DUOBLE));
                            PlayerPrefs.SetInt("OpenMultiplaySceneType", 1);
                            break;
                        case 2:
                            SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.RANKED, RoomType.ARENA_DESKTOP_DRAGON));
                            PlayerPrefs.SetInt("OpenMultiplaySceneType", 2);
                            break;
                        case 3:
                            SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.RANKED, RoomType.ARENA_DESKTOP_DUOBLERANKED));
                            PlayerPrefs.SetInt("OpenMultiplaySceneType", 3);
                            break;
                    }
                    SendNotification("NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA");
                }
                else
                {
                    AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "PlayerLevelOpen"), _open_level_list[_select_idx - 1]), "", "", true);
                }
            });

            // The race picker is optional; without it the SelectTroop field stays null.
            Transform trSelectTroop = root.transform.Find("SelectTroop");
            if (trSelectTroop != null)
            {
                SelectTroop = trSelectTroop.gameObject;
                SelectTroop.SetActive(false);
                ToggleGroup toggleGroup = SelectTroop.transform.Find("group").GetComponent<ToggleGroup>();
                SelectTroop.transform.Find("btn_ok").GetComponent<Button>().onClick.AddListener(delegate
                {
                    // Nothing happens if no toggle is on; otherwise only the first active toggle
                    // is used, because the loop body ends with a break.
                    if (toggleGroup.AnyTogglesOn())
                    {
                        foreach (var toggle in toggleGroup.ActiveToggles())
                        {
                            SelectTroop.SetActive(false);
                            // The race id is the last character of the toggle's name; a name
                            // ending in 3 stores 3 under MultiplaySelectRace.
                            int _race_id = int.Parse(toggle.name.Substring(toggle.name.Length - 1));
                            PlayerPrefs.SetInt("MultiplaySelectRace", _race_id);
                            // Unlike btnFriend, this path sends FREE on every page, while the room
                            // type still follows the page.
                            switch (_select_idx)
                            {
                                case 1:                                    
                                    SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.FREE, RoomType.ARENA_DESKTOP_DUOBLE));
                                    PlayerPrefs.SetInt("OpenMultiplaySceneType", 1);
                                    break;
                                case 2:
                                    SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.FREE, RoomType.ARENA_DESKTOP_DRAGON));
                                    PlayerPrefs.SetInt("OpenMultiplaySceneType", 2);
                                    break;
                                case 3:
                                    SendNotification("MAINCHALLENGE_CHANGE_TYPE", new ChallengeInfo(ChallengeType.FREE, RoomType.ARENA_DESKTOP_DUOBLERANKED));
                                    PlayerPrefs.SetInt("OpenMultiplaySceneType", 3);
                                    break;
                            }

                            SendNotification("NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA");
                            break;
                        }                       
                    }
                });
            }
            // Show runs after all listeners are set, so the restored page is highlighted and
            // btnFriend's visibility matches it.
            Show();
            showNavHelpMultiView();
        }

        private void showNavHelpMultiView()
        {
            RoleProxy _proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            // The guide runs only when checkNav(7) returns false.
            if (!_proxy.checkNav(7))
            {
                NavHelpUtils.NavHelpBuilder navHelp2 = new NavHelpUtils.NavHelpBuilder()
                        .SetCallback(null)
                        .SetSkip(false)
                        .SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "MultiplayerLook1"), NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
                        .SetTouch(true);
                NavHelpUtils.NavHelpBuilder navHelp3 = new NavHelpUtils.NavHelpBuilder()
                        .SetCallback(null)
                        .SetSkip(false)
                        .SetNPC("Arcane", "", LocaleManager.GetStringById(LocaleManager.SYSTEM, "NavHelp", "MultiplayerLook2"), NavHelpUtils.NavHelpBuilder.NPCDirection.LEFT)
                        .SetSave(true, 7)
                        .SetTouch(true);
                // navHelp3 is chained after navHelp2, and only navHelp3 calls SetSave(true, 7),
                // with the same id tested above.
                navHelp2.SetNextBuilder(navHelp3);
                navHelp2.Show();
            }
        }
        
        private void Show()
        {
            // Clears the highlight on the previously selected tab before highlighting the new one;
            // on the first call there is no previous tab.
            if(_select_btn != null)
            {
                GameUtility.GetChildComponent<Image>(_select_btn.gameObject, "imgSelect").gameObject.SetActive(false);
            }            
            _select_btn = root_.transform.Find("btnPage" + _select_idx.ToString()).GetComponent<Button>();
            GameUtility.GetChildComponent<Image>(_select_btn.gameObject, "imgSelect").gameObject.SetActive(true);
            // btnFriend is hidden on page 1, so on that page a match can start only through
            // btnFast and the race picker.
            if (_select_idx == 1)
            {
                GameUtility.GetChildComponent<Button>(root_, "btnFriend").gameObject.SetActive(false);
            }
            else
            {
                GameUtility.GetChildComponent<Button>(root_, "btnFriend").gameObject.SetActive(true);
            }
        }

        public void Update()
        {

        }

        public override IList<string> ListNotificationInterests()
        {
            IList<string> list = new List<string>
            {
                "GET_MAP_INFO_SUCCESS"
            };

            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            string name = notification.Name;
            object data = notification.Body;

        }
    }
    
    

}
