using Net.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using UnityEngine.SceneManagement;
using DG.Tweening;
using HotFix_Common;

namespace HotFix_View
{
    public class MainChallengeView : PureMVC.Patterns.Mediator
    {
        public new const string NAME = "MainChallengeView";
        private RoleProxy proxy = null;
        private QuestProxy quest_proxy = null;
        private readonly string[] hero_skin_list = {  "Templar", "Magic", "Demon" };
        private UnityEngine.UI.Button InnBtn = null;
        private UnityEngine.UI.Button ActivityBtn = null;
        private UnityEngine.UI.Button ClassicBtn = null;
        private UnityEngine.UI.Button btn3V3 = null;
        private UnityEngine.UI.Button NoviceBtn = null;

        private HotFix_Common.ChallengeInfo challengeInfo = null;
        private ActivityProxy a_proxy = null;
        private AccountProxy account_proxy = null;
        private UnityEngine.UI.Button btnAdventure = null;

        private int Open_duoren_level;

        public MainChallengeView(GameObject root) : base(NAME)
        {
            ActivityBtn = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "leftBtnPnl/ActivityBtn");
            ActivityBtn.onClick.AddListener(() =>
            {
                a_proxy.getPay();
            });

            InnBtn = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "leftBtnPnl/InnBtn");
            InnBtn.onClick.AddListener(() =>
            {
                UnityEngine.PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Inn);
                SimpleLoader.LoadSceneAsync("ShopScene", null);
                account_proxy.switchScene("ShopScene");
            });
            quest_proxy = (QuestProxy)Facade.RetrieveProxy("QuestProxy");
            proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            a_proxy = (ActivityProxy)Facade.RetrieveProxy("ActivityRewardProxy");
            account_proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
#if UNITY_IOS || UNITY_ANDROID
            GameObject btnPnl = root.transform.Find("btnPnl").gameObject;
            float canvasWidth = root.GetComponent<RectTransform>().rect.width;
            float btnPnlWidth = btnPnl.GetComponent<RectTransform>().rect.width;
            float right = canvasWidth - 658;
            if (right < btnPnlWidth)
            {
                float scale = right / btnPnlWidth;
                btnPnl.transform.localScale = new Vector2(scale, scale);
            }
#endif
            btn3V3 = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "btnPnl/imgDLDBtn");
            btnAdventure = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "btnPnl/btnAdventure");
            NoviceBtn = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "rightBtnPnl/NoviceBtn");
            var info = quest_proxy.info.GetQuestDetailById(2);
            if(info != null)
            {
                Open_duoren_level = info.Level;
            }
            NoviceBtn.onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("NoviceQuestScene",null);
            });
            GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "leftBtnPnl/HeroBtn").onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("RaceScene", null);
                account_proxy.switchScene("RaceScene");
            });

            GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "rightBtnPnl/ShopBtn").onClick.AddListener(() =>
            {
                UnityEngine.PlayerPrefs.SetInt("OpenShopSceneType", (int)ShopType.Buy);
                SimpleLoader.LoadSceneAsync("ShopScene", null);
            });
            GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "rightBtnPnl/LadderBtn").onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("LadderScene", null);
            });
            var vivoBtn = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "leftBtnPnl/VivoBtn");
            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.VIVO)
            {
                vivoBtn.gameObject.SetActive(true);
                vivoBtn.onClick.AddListener(() =>
                {
                    SDKManager.Instance.SDKOpenBBS();
                });
            }
            else
            {
                vivoBtn.gameObject.SetActive(false);
            }
            
            ClassicBtn = GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "btnPnl/ClassicBtn");
            ClassicBtn.onClick.AddListener(() =>
            {
                UnityEngine.PlayerPrefs.SetString("BattleLogScene", "BattleLogCScene");
                UnityEngine.PlayerPrefs.SetString("BattleLogShowStamp", ConfigDataUtils.Instance().GetNowTime().ToString());
                TipIcon tip = ClassicBtn.gameObject.GetComponent<TipIcon>();
                if (tip != null)
                {
                    tip.Delete();
                    UnityEngine.GameObject.Destroy(tip);
                }
                Transform aniParent = ClassicBtn.transform.Find("mainBtnBg/newUi1");
                if (aniParent != null)
                {
                    aniParent.GetComponent<Animator>().enabled = false;
                    aniParent.localScale = new Vector3(1, 1, 1);
                }
                SimpleLoader.LoadSceneAsync("BattleLogScene", null);
                account_proxy.switchScene("BattleLogScene");

            });

            btn3V3.onClick.AddListener(() =>
            {
                if (proxy.Data.info.Level >= Open_duoren_level)
                {
                    SingletonAutoMono<ABManager>.getInstance().checkPreloadBattleSuccessed(() => {
                        UnityEngine.PlayerPrefs.SetInt("IsFromQuest", 0);
                        SimpleLoader.LoadSceneAsync("MultiplayerScene", null);
                        account_proxy.switchScene("MultiplayerScene");
                    });
                    
                }
                else
                {
                    AlertRequest.Instance.show(AlertRequest.ButtonType.Single, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "PlayerLevelOpen"), Open_duoren_level));
                }
            });

            GameUtility.GetChildComponent<UnityEngine.UI.Button>(root, "btnPnl/imgArenaBtn").onClick.AddListener(() =>
            {
               bool open = true;
               //竞技场
               var data = ConfigDataUtils.Instance().GetVal("open_setup") as object[];
                   if (data != null)
                   {
                       if (data[1].ToString() == "1")
                       {
                           open = true;
                       }
                       else
                       {
                           open = false;
                       }
                   }
                   if (open)
                   {
                        SingletonAutoMono<ABManager>.getInstance().checkPreloadBattleSuccessed(() => {
                            challengeInfo = new ChallengeInfo(ChallengeType.JJC, Packet.RoomType.Jjc);
                            SendNotification("NavHelpMediator.MainMediator_PREPARE_ENTER_ARENA");
                            account_proxy.switchScene("ArenaScene");
                        });
                       
                   }
                   else
                   {
                       AlertRequest.Instance.show(AlertRequest.ButtonType.Single, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BattleMaintenance"));
                   }
            });
            btnAdventure.onClick.AddListener(() =>
            {
                bool open = true;
                var data = ConfigDataUtils.Instance().GetVal("open_setup") as object[];
                if (data != null)
                {
                    if (data[0].ToString() == "1")
                    {
                        open = true;
                    }
                    else
                    {
                        open = false;
                    }
                }
                if (open)
                {
                    int limitLv = int.Parse(ConfigDataUtils.Instance().GetVal("open_challenge_level").ToString());
                    if (proxy.Data.info.Level >= limitLv)
                    {
                        SingletonAutoMono<ABManager>.getInstance().checkPreloadBattleSuccessed(() => {
                            SimpleLoader.LoadSceneAsync("AdventureScene", null);
                            account_proxy.switchScene("AdventureScene");
                        });
                        
                    }
                    else
                    {
                        AlertRequest.Instance.show(AlertRequest.ButtonType.Single, null, string.Format(LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "PlayerLevelOpen"), limitLv));
                    }
                }
                else
                {
                    AlertRequest.Instance.show(AlertRequest.ButtonType.Single, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BattleUpdate"));
                }
            });
            UnityEngine.PlayerPrefs.SetString("MainTypeScene", "1");
            UpdateTipsIcon();
            UpdateNoviceQuest();
        }

        void UpdateNoviceQuest()
        {
            if (bRemove)
            {
                return;
            }
            if (!quest_proxy.info.NoviceQuestIsEnd() && quest_proxy.info.GetShowNoviceQuest() != null)
            {
                if (NoviceBtn.gameObject.GetComponent<TipIcon>() == null)
                {
                    NoviceBtn.gameObject.AddComponent<TipIcon>();
                }
                NoviceBtn.gameObject.SetActive(true);
            }
            else
            {
                NoviceBtn.gameObject.SetActive(false);
            }
        }
        bool bRemove = false;
        void UpdateTipsIcon()
        {
            if (bRemove)
            {
                return;
            }
            if (proxy.Data.info.Level > 3)
            {
                if (int.Parse(proxy.Data.Luck_draw_times.Split(' ')[0]) == 0)
                {
                    if (InnBtn.gameObject.GetComponent<TipIcon>() == null)
                    {
                        InnBtn.gameObject.AddComponent<TipIcon>();
                    }
                    Transform innAni = InnBtn.transform.Find("mainBtnBg/newUi1");
                    if (innAni != null)
                    {
                        innAni.GetComponent<Animator>().enabled = true;
                    }
                }
                else
                {
                    TipIcon tip = InnBtn.gameObject.GetComponent<TipIcon>();
                    if (tip != null)
                    {
                        tip.Delete();
                        UnityEngine.GameObject.Destroy(tip);
                    }
                    Transform innAni = InnBtn.transform.Find("mainBtnBg/newUi1");
                    if (innAni != null)
                    {
                        innAni.GetComponent<Animator>().enabled = false;
                        innAni.localScale = new Vector3(1, 1, 1);
                    }
                }
                if (ActivityTipsUtils.Instance().ActivityTips())
                {
                    if (ActivityBtn.gameObject.GetComponent<TipIcon>() == null)
                    {
                        ActivityBtn.gameObject.AddComponent<TipIcon>();
                    }
                    Transform activityAni = ActivityBtn.transform.Find("mainBtnBg/newUi1");
                    if (activityAni != null)
                    {
                        activityAni.GetComponent<Animator>().enabled = true;
                    }
                }
                else
                {
                    TipIcon tip = ActivityBtn.gameObject.GetComponent<TipIcon>();
                    if (tip != null)
                    {
                        tip.Delete();
                        UnityEngine.GameObject.Destroy(tip);
                    }
                    Transform activityAni = ActivityBtn.transform.Find("mainBtnBg/newUi1");
                    if (activityAni != null)
                    {
                        activityAni.GetComponent<Animator>().enabled = false;
                        activityAni.localScale = new Vector3(1, 1, 1);
                    }
                }

                //玩法调整
                bool ishave = false;
                string time = UnityEngine.PlayerPrefs.GetString("BattleLogShowStamp");
                long stamp = 0;
                if (time != "")
                {
                    stamp = long.Parse(time);
                }
                if (stamp == 0)
                {
                    ishave = true;
                }
                else
                {
                    DateTime oldTime = ConfigDataUtils.Instance().GetDateTimeByStamp(stamp);
                    DateTime nowTime = ConfigDataUtils.Instance().GetDateTimeByStamp(ConfigDataUtils.Instance().GetNowTime());
                    if (oldTime.Date != nowTime.Date)
                    {
                        ishave = true;
                    }
                    else
                    {
                        List<int> times = new List<int> { 10, 12, 14, 16, 18, 20, 22};
                        for (int i = 0; i < times.Count; i++)
                        {
                            int time1 = times[i];
                            if (oldTime.Hour < time1 && nowTime.Hour >= time1)
                            {
                                ishave = true;
                                break;
                            }
                        }
                    }
                }

                if (ishave)
                {
                    if (ClassicBtn.gameObject.GetComponent<TipIcon>() == null)
                    {
                        ClassicBtn.gameObject.AddComponent<TipIcon>();
                    }
                    Transform aniParent = ClassicBtn.transform.Find("mainBtnBg/newUi1");
                    if (aniParent != null)
                    {
                        aniParent.GetComponent<Animator>().enabled = true;
                    }

                }
                else
                {
                    TipIcon tip = ClassicBtn.gameObject.GetComponent<TipIcon>();
                    if (tip != null)
                    {
                        tip.Delete();
                        UnityEngine.GameObject.Destroy(tip);
                    }
                    Transform aniParent = ClassicBtn.transform.Find("mainBtnBg/newUi1");
                    if (aniParent != null)
                    {
                        aniParent.GetComponent<Animator>().enabled = false;
                        aniParent.localScale = new Vector3(1, 1, 1);
                    }
                }
            }
        }

        public override IList<string> ListNotificationInterests()
        {
            return new List<string>
            {
                "GUILD_GET_INFO_SUCCESS",
                "ACTIVITY_GET_PAY_SUCCESS",
                "MAINCHALLENGE_CHANGE_TYPE",
                "ZERO_UPDATE_GAME",
                "NavHelpMediator.MainMediator_ENTER_ARENA",
                "QUEST_UPDATE_NOVICE_SUCCESS",
                "QUEST_COMPLETE_NOVICE_SUCCESS",
                "INN_LOTTERY_SUCCESS"
            };
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "ACTIVITY_GET_PAY_SUCCESS":
                     {
                         var data = notification.Body as AMF.AMFObject;
                         //玩家充值情况
                         if (data.ContainsKey("money_today"))
                         {
                             a_proxy.Info.Pay_all = int.Parse(data["money"].ToString());
                             a_proxy.Info.Pay_today = int.Parse(data["money_today"].ToString());
                         }
                        SimpleLoader.LoadSceneAsync("ActivityScene", null);
                        account_proxy.switchScene("ActivityScene");
                    }
                    break;

                case "MAINCHALLENGE_CHANGE_TYPE":
                    {
                        challengeInfo = (ChallengeInfo)notification.Body;
                    }
                    break;
                case "ZERO_UPDATE_GAME":
                    {
                        UpdateTipsIcon();

                        UpdateNoviceQuest();
                        break;
                    }
                case "QUEST_UPDATE_NOVICE_SUCCESS":
                    {
                        UpdateNoviceQuest();
                        break;
                    }
                case "QUEST_COMPLETE_NOVICE_SUCCESS":
                    {
                        UpdateNoviceQuest();
                        break;
                    }
                case "INN_LOTTERY_SUCCESS":
                    {
                        if (int.Parse(proxy.Data.Luck_draw_times.Split(' ')[0]) != 0)
                        {
                            TipIcon tip = InnBtn.gameObject.GetComponent<TipIcon>();
                            if (tip != null)
                            {
                                tip.Delete();
                                UnityEngine.GameObject.Destroy(tip);
                            }
                        }
                        break;
                    }
                case "NavHelpMediator.MainMediator_ENTER_ARENA":
                    {
                        if(null == challengeInfo)
                        {
                            return;
                        }
                        Loom.QueueOnMainThread(() => {
                            if (challengeInfo.type == ChallengeType.JJC)
                            {
                                switch (challengeInfo.roomType)
                                {
                                    case Packet.RoomType.Jjc1v1:
                                    case Packet.RoomType.Jjc2i2:
                                    case Packet.RoomType.Jjc3v3:
                                        {
                                            RoomMediator.RoomType = challengeInfo.roomType;
                                            SimpleLoader.LoadSceneAsync("RoomScene", null, UnityEngine.SceneManagement.LoadSceneMode.Single, false);
                                        }
                                        break;
                                    case Packet.RoomType.Jjc:
                                        {
                                            SimpleLoader.LoadScene("ArenaScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
                                        }
                                        break;

                                }
                            }
                            else if (challengeInfo.type == ChallengeType.LIANGLADUIZHAN)
                            {
                                if(null == m_roomHelper)
                                {
                                    m_roomHelper = new RoomHelper(null, challengeInfo.roomType);
                                    Facade.RegisterMediator(m_roomHelper);
                                }
                                m_roomHelper.roomType = challengeInfo.roomType;

                                int lastRaceType = UnityEngine.PlayerPrefs.GetInt("MultiplaySelectRace");
                                m_roomHelper.QuickStart((RaceType)lastRaceType);
                            }
                        });
                    }
                    break;
            }
        }

        private void UpdateLevelLimitsButton()
        {
        }

        private RoomHelper m_roomHelper;

        public override void OnRemove()
        {
            if(null != m_roomHelper)
            {
                m_roomHelper.Remove();
            }
            bRemove = true;
        }

        public void OnUpdate()
        {
        }
    }
}
