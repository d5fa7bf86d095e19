/*
 * Builds the top information bar from RoleProxy player data and keeps it current: avatar,
 * nickname, level and experience, gold, stone and money, and buttons for setup, mail, friends and
 * the shop. The constructor finds each widget under root's InfoPlane and skips any that are
 * absent. It fills each widget from proxy.Data and attaches click handlers that load other scenes.
 * Afterwards HandleNotification redraws single widgets as the listed notifications arrive,
 * re-reading proxy.Data rather than the notification body. Red-dot badges for mail and friends
 * follow values read through XMLManage under TIPS_MAIL and TIPS_FRIEND.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using LobbyCommand;
using TMPro;
using HotFix_Common;

namespace HotFix_View
{
	public class TopInfoMediator : Mediator
	{
        public new const string NAME = "TopInfoMediator";

        /// <summary>
        /// Player data source, fetched once by the constructor; every later redraw reads from it.
        /// </summary>
        RoleProxy proxy = null;

        /// <summary>
        /// The InfoPlane child of the constructor's root; later widget lookups are relative to it.
        /// </summary>
        private GameObject _root;

        /// <summary>
        /// Guards the StringUtils.getTotalLength call on the nickname label; the constructor sets
        /// it once that call is made.
        /// </summary>
        public bool change = false;

        //字符修改
        public const string ROLE_CHANGE_NAME = "ROLE_CHANGE_NAME";
        //邮件红点
        public const string TIPS_EVENT_MAIL = "TIPS_EVENT_MAIL";
        //好友红点
        public const string TIPS_EVENT_FRIEND = "TIPS_EVENT_FRIEND";

        public string name = "";

		/// <summary>
		/// Name defaults to NAME; another value lets a second top bar register alongside this one,
		/// since the PureMVC facade keys mediators by name.
		/// </summary>
		public TopInfoMediator(GameObject root,string Name = NAME) : base(Name)
		{
            name = Name;
            _root = root.transform.Find("InfoPlane").gameObject;
            proxy = (RoleProxy)this.Facade.RetrieveProxy("RoleProxy");

            // Without a registered RoleProxy the constructor returns here, so no widget is filled
            // and no click handler is attached.
            if (proxy == null) return;

            //头像
            if (GameObject.Find("InfoPlane/TopLetfPanel/imgHead") != null)
            {
				// GameObject.Find above searches loaded scenes by path rather than under root, so
				// this section runs only if some active InfoPlane/TopLetfPanel/imgHead exists
				// anywhere; the handlers still go on the one under root.
				Transform infoObj = root.transform.Find("InfoPlane/TopLetfPanel/imgHead");
                if (infoObj != null)
                {
                    var btn = infoObj.GetComponent<Button>();
                    if (btn != null)
                    {
						// Captured by the click lambda, so the first click loads PlayerInfoScene
						// and every later click on this button is ignored for the life of that
						// handler.
						bool bGoPlayerInfo = false;
                        btn.onClick.AddListener(() =>
                        {
							if (!bGoPlayerInfo)
                            {
								SimpleLoader.LoadSceneAsync("PlayerInfoScene");
								bGoPlayerInfo = true;
							}
                        });
                    }
                }

                Transform frameObj = root.transform.Find("InfoPlane/TopLetfPanel");
                // Called with the head id before PlayerHeadUtils.Set draws the head and frame on
                // TopLetfPanel.
                proxy.Data.GetHeadObj(proxy.Data.info.Head);
                if (frameObj != null)
                {
                    PlayerHeadUtils.Set(frameObj.gameObject, proxy.Data.info.Head.ToString(), proxy.Data.info.Frame.ToString(), 0);
                }
            }

            //昵称
            var tfName = _root.transform.Find("TopLetfPanel/lblName");
            // Transform's bool conversion is false for a missing or destroyed object, so an absent
            // lblName skips the nickname, the certification icon and the name color.
            if (tfName)
            {
                var lblName = tfName.GetComponent<Text>();

                lblName.text = proxy.Data.info.Name;
                var ic = GameUtility.GetChildComponent<Image>(root, "InfoPlane/TopLetfPanel/imgCertification");
                //ios状态不显示实名认证
                if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.IOS)
                {
                    ic.gameObject.SetActive(false);
                }
                else
                {
                    ic.gameObject.SetActive(true);
                }
                // The click shows an OK alert with the certification text and no callback.
                ic.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null,CertificationTips.Instance.GetTips());
                });
                // An age of 18 or over shows main_btn_real_1, anything younger shows
                // main_btn_real_2; the sprite arrives asynchronously.
                if (CertificationTips.Instance.GetAge() >= 18)
                {
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "main_btn_real_1", ic, delegate (Sprite sprite)
                    {
                        // Unity's equality makes a destroyed Image compare equal to null, so a
                        // sprite arriving after the icon is gone is dropped.
                        if (ic != null)
                        {
                            ic.sprite = sprite;
                        }
                    });
                }
                else
                {
                    SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "main_btn_real_2", ic, delegate (Sprite sprite)
                    {
                        if (ic != null)
                        {
                            ic.sprite = sprite;
                        }
                    });
                }

                if(!change)
                {
                    StringUtils.getTotalLength(lblName);
                    change = true;
                }
            }

            //昵称颜色(是否是高级会员)
            if (tfName)
            {
                // A Month_stamp above zero asks GetVipNameColor for the member color; zero or less
                // asks for the normal one.
                tfName.GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(proxy.Data.Month_stamp() > 0L);
			}

			//等级 和 经验
			UpdateLevelExp();

            //金币
            Transform GoldPlane = _root.transform.Find("TopRightPanel/GoldPlane");
            if (GoldPlane)
            {
				// The initial fill calls SetValue without the second argument; HandleNotification
				// passes true on later changes.
				GoldPlane.GetComponent<LabelNumberAnimation>().SetValue(proxy.Data.Gold);
			}

            //钻石
            Transform StonePlane = _root.transform.Find("TopRightPanel/StonePlane");
            if (StonePlane)
            {
				StonePlane.GetComponent<LabelNumberAnimation>().SetValue(proxy.Data.Stone);
			}

            //点券
            Transform MoneyPlane = _root.transform.Find("TopRightPanel/MoneyPlane");
            if (MoneyPlane)
            {
				MoneyPlane.GetComponent<LabelNumberAnimation>().SetValue(proxy.Data.Money);
			}


			//设置
			Transform btnSetup = _root.transform.Find("TopRightPanel/btnSetup");
            if (btnSetup)
            {
				btnSetup.GetComponent<Button>().onClick.AddListener(() =>
				{
					SimpleLoader.LoadSceneAsync("SetupScene");
				});
			}

            //邮件
            Transform btnMail = _root.transform.Find("TopRightPanel/btnMail");
            if (btnMail)
            {
                btnMail.GetComponent<Button>().onClick.AddListener(() =>
				{
					SimpleLoader.LoadSceneAsync("MailScene");
				});

                // A non-empty TIPS_MAIL value shows the badge: the button gets one TipIcon sized
                // 30x30 and the newUi1 mark's animator is switched on.
                if (XMLManage.Instance.getVal("TIPS_MAIL") != "")
                {
                    // Checking first keeps a repeated show from adding a second TipIcon to the
                    // button.
                    if (btnMail.gameObject.GetComponent<TipIcon>() == null)
                    {
                        btnMail.gameObject.AddComponent<TipIcon>();
                        btnMail.GetComponent<TipIcon>().SetTipsSize(new Vector2(30, 30));
                    }

                    var newMark = btnMail.transform.Find("newUi1");

                    if (newMark != null)
                    {
                        newMark.GetComponent<Animator>().enabled = true;
                    }
                }
            }

            //好友
            Transform btnFriend = _root.transform.Find("TopRightPanel/btnFriend");
            if (btnFriend)
            {
                btnFriend.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SimpleLoader.LoadSceneAsync("FriendScene");
                    // Opening friends clears the badge: the TipIcon is told to Delete, then the
                    // component itself is destroyed.
                    var tb = btnFriend.gameObject.GetComponent<TipIcon>();
                    if (tb != null)
                    {
                        tb.Delete();
                        UnityEngine.Object.Destroy(tb);
                    }

                    var newMark = btnFriend.transform.Find("newUi1");

                    if (newMark != null)
                    {
                        newMark.GetComponent<Animator>().enabled = false;
                        // Scale goes back to 1 because disabling an Animator leaves the mark at
                        // the last scale it applied.
                        newMark.localScale = new Vector3(1, 1, 1);
                    }
                });

                if (XMLManage.Instance.getVal("TIPS_FRIEND") != "")
                {
                    if (btnFriend.gameObject.GetComponent<TipIcon>() == null)
                    {
                        btnFriend.gameObject.AddComponent<TipIcon>();
                        btnFriend.GetComponent<TipIcon>().SetTipsSize(new Vector2(30, 30));
                    }

                    var newMark = btnFriend.transform.Find("newUi1");

                    if (newMark != null)
                    {
                        newMark.GetComponent<Animator>().enabled = true;
                    }
                }
            }

            //商店已经在此场景了,就不需要监听这个了
            Scene currentScene = SceneManager.GetSceneByName("ShopScene");
            // GetSceneByName returns an invalid Scene whose name does not match when ShopScene is
            // not loaded, so the shop shortcuts are attached only outside the shop.
            if(currentScene.name!="ShopScene")
            {
                if (GoldPlane)
                {
                    GoldPlane.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The recharge type is stored in PlayerPrefs under OpenShopSceneType
                        // before ShopScene loads; gold and stone store RECHARGE_TYPE_GOLD, and
                        // money stores RECHARGE_TYPE_RMB.
                        PlayerPrefs.SetInt("OpenShopSceneType", (int)rechargeType.RECHARGE_TYPE_GOLD);
                        GotoShop();
                    });
                }

                if (StonePlane)
                {
                    StonePlane.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        PlayerPrefs.SetInt("OpenShopSceneType", (int)rechargeType.RECHARGE_TYPE_GOLD);
                        GotoShop();
                    });
                }

                if (MoneyPlane)
                {
                    MoneyPlane.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        PlayerPrefs.SetInt("OpenShopSceneType", (int)rechargeType.RECHARGE_TYPE_RMB);
                        GotoShop();
                    });
                }
            }
            

		}

        void GotoShop()
        {
            SimpleLoader.LoadSceneAsync("ShopScene");
        }

        /// <summary>
        /// Redraws the level text and experience slider from proxy.Data; the constructor calls it,
        /// and so does ROLE_LEVEL_EXP_CHANGE.
        /// </summary>
        void UpdateLevelExp()
        {
            //等级
            Transform TfLevel = _root.transform.Find("TopLetfPanel/imgLevel/LevelText");
            if (TfLevel)
            {
                TfLevel.GetComponent<TMPro.TextMeshProUGUI>().text = proxy.Data.info.Level.ToString();
            }

            //经验
            Transform exGo = _root.transform.Find("TopLetfPanel/Slider");
            if (exGo)
            {
                int nReqExp = proxy.GetReqExp();
                if(nReqExp!=-1)//没满
                {
                    exGo.Find("lblExp").gameObject.SetActive(true);
                    exGo.Find("lblFull").gameObject.SetActive(false);
                    // For Exp 30 and nReqExp 120 the label reads "30/120".
                    exGo.Find("lblExp").GetComponent<TMPro.TextMeshProUGUI>().text = proxy.Data.Exp.ToString() + "/" + nReqExp.ToString();

                    // The float cast avoids integer division: 30 / 120f gives 0.25, and Lerp
                    // clamps any ratio above 1 to a full slider.
                    exGo.GetComponent<Slider>().value = Mathf.Lerp(0f, 1f, proxy.Data.Exp / (float)nReqExp);
                }
                else
                {
                    // At -1 the exp label is swapped for lblFull and the slider is pinned full.
                    exGo.Find("lblExp").gameObject.SetActive(false);
                    exGo.Find("lblFull").gameObject.SetActive(true);
                    exGo.GetComponent<Slider>().value = 1;
                }
            }
        }

        /// <summary>
        /// PureMVC delivers to HandleNotification only the names listed here.
        /// </summary>
        public override IList<string> ListNotificationInterests()
		{
			IList<string> notifications = new List<string>();

			notifications.Add("GOLD_CHANGE");

			notifications.Add("STONE_CHANGE");

            notifications.Add("MONEY_CHANGE");

			notifications.Add("HEAD_CHANGE");

			notifications.Add("FRAME_CHANGE");

            notifications.Add(ROLE_CHANGE_NAME);

            notifications.Add(TIPS_EVENT_MAIL);

            notifications.Add(TIPS_EVENT_FRIEND);

            notifications.Add("SHOP_BUY_SUCCESS");

			notifications.Add("ROLE_LEVEL_EXP_CHANGE");

            notifications.Add("CHANGE_NAME_SUCCESS");

			return notifications;
		}

		/// <summary>
		/// Most cases re-read proxy.Data and redraw one widget found under _root, skipping it when
		/// it is absent.
		/// </summary>
		public override void HandleNotification(INotification notification)
		{
			switch (notification.Name)
			{
				case "GOLD_CHANGE":
                    {
                        LabelNumberAnimation TfGold = GameUtility.GetChildComponent<LabelNumberAnimation>(_root, "TopRightPanel/GoldPlane");
                        if (TfGold)
                        {
                            TfGold.SetValue(proxy.Data.Gold, true);
                        }
                        
					}
					break;
				case "MONEY_CHANGE":
                    {
						LabelNumberAnimation TfMoney = GameUtility.GetChildComponent<LabelNumberAnimation>(_root, "TopRightPanel/MoneyPlane");
						if (TfMoney)
						{
							TfMoney.SetValue(proxy.Data.Money, true);
						}
					}
					break;
				case "ROLE_LEVEL_EXP_CHANGE":
					{
						//升级 经验
						UpdateLevelExp();
					}
					break;
				case "STONE_CHANGE":
					{
						LabelNumberAnimation TfStone = GameUtility.GetChildComponent<LabelNumberAnimation>(_root, "TopRightPanel/StonePlane");
                        if (TfStone)
                        {
                            TfStone.SetValue(proxy.Data.Stone, true);
						}
					}
					break;
                case TIPS_EVENT_MAIL:
                    {
                        var btn = _root.transform.Find("TopRightPanel/btnMail"); ;
                        // Returning here ends HandleNotification just as break would, since
                        // nothing follows the switch.
                        if (!btn) return;

                        // Unlike the constructor, this case also clears the badge when TIPS_MAIL
                        // is empty, so the mail dot follows the stored value both ways.
                        if (XMLManage.Instance.getVal("TIPS_MAIL") != "")
                        {
                            if (btn.gameObject.GetComponent<TipIcon>() == null)
                            {
                                btn.gameObject.AddComponent<TipIcon>();
                                btn.GetComponent<TipIcon>().SetTipsSize(new Vector2(30, 30));
                            }

                            var newMark = btn.transform.Find("newUi1");

                            if (newMark != null)
                            {
                                newMark.GetComponent<Animator>().enabled = true;
                            }
                        }
                        else
                        {
                            // Clearing mirrors the friend button's click: Delete the TipIcon,
                            // destroy it, then stop the mark's animator and reset its scale.
                            var tb = btn.gameObject.GetComponent<TipIcon>();
                            if (tb != null)
                            {
                                tb.Delete();
                                UnityEngine.Object.Destroy(tb);
                            }

                            var newMark = btn.transform.Find("newUi1");

                            if (newMark != null)
                            {
                                newMark.GetComponent<Animator>().enabled = false;
                                newMark.localScale = new Vector3(1, 1, 1);
                            }
                        }
                    }
                    break;

                case TIPS_EVENT_FRIEND:
                    {
                        var btn = _root.transform.Find("TopRightPanel/btnFriend");

                        if (btn)
                        {
                            if (btn.gameObject.GetComponent<TipIcon>() == null)
                            {
                                btn.gameObject.AddComponent<TipIcon>();
                                btn.GetComponent<TipIcon>().SetTipsSize(new Vector2(30, 30));
                            }

                            var newMark = btn.transform.Find("newUi1");

                            if (newMark != null)
                            {
                                newMark.GetComponent<Animator>().enabled = true;
                            }
                        }
                        // Storing "1" under TIPS_FRIEND lets a top bar built later show the badge
                        // too; the value is written even when btnFriend is absent.
                        XMLManage.Instance.Change("TIPS_FRIEND", "1");
                    }
                    break;
                case "SHOP_BUY_SUCCESS":
                    {
                        var info = _root.transform.Find("TopLetfPanel/lblName");

                        if (info)
                        {
                            // Only the name color is refreshed, using the same Month_stamp rule as
                            // the constructor.
                            info.GetComponent<Text>().color = ConfigDataUtils.Instance().GetVipNameColor(proxy.Data.Month_stamp() > 0L);
                        }
                    }
                    break;
                case "CHANGE_NAME_SUCCESS":
                    {
                        var info = _root.transform.Find("TopLetfPanel/lblName");
                        if (info)
                        {
                            // The new name is set directly; getTotalLength is not called again for
                            // it.
                            info.GetComponent<Text>().text = proxy.Data.info.Name;
                        }
                    }
                    break;
                case "HEAD_CHANGE":
                case "FRAME_CHANGE":
                    {
                        // The head and frame as the constructor sets them.
                        if (_root.transform.Find("TopLetfPanel/imgHead"))
                        {
                            // Checks for imgHead under _root, unlike the constructor's scene-wide
                            // GameObject.Find.
                            PlayerHeadUtils.Set(_root.transform.Find("TopLetfPanel").gameObject, proxy.Data.info.Head.ToString(), proxy.Data.info.Frame.ToString(), 0);
                        }
                    }
                    break;
			}
		}
	}
}
