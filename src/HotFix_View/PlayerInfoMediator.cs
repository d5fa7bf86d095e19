/*
 * Drives the player profile screen, which has three tabs: account info, head picker and frame
 * picker. The constructor finds the panels and wires every button. It works out how many heads fit
 * per row from the canvas width, and builds the head ownership list from RoleProxy and CardProxy
 * data. It then loads the frame table asynchronously; only that callback builds the head grid and
 * shows the first tab. `select_type` picks the tab, and `updateShow` switches panels.
 * `select_head_id`, `select_frame_id` and `selectObj` carry the current choice to the Buy/Use
 * buttons and to `HandleNotification`, which updates the grids after the proxies confirm a change.
 */
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using HotFix_Common;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace HotFix_View
{
public class PlayerInfoMediator : Mediator
{
    public new const string NAME = "PlayerInfoMediator";
    /// <summary>
    /// Role data source; also receives buy and change requests from the Buy/Use buttons. Assigned
    /// near the end of the constructor, before any data is read.
    /// </summary>
    RoleProxy proxy;
    CardProxy c_proxy;

    GameObject _root;
    GameObject showPnl = null, infoPnl = null, headPnl = null, framePnl = null;
    /// <summary>
    /// Active tab: 1 = info, 2 = head, 3 = frame. Set from the last character of the clicked tab
    /// button's name.
    /// </summary>
    int select_type = 1;
    JArray basic_head_list = null;
    JArray basic_frame_list = null;
    int select_head_id, select_frame_id;
    Button btnBuy, btnUse;
    /// <summary>
    /// Frame entries built from the frame JSON, sorted by catalog, so an entry's index is not its
    /// id.
    /// </summary>
    List<FrameDetail> frameList = new List<FrameDetail>();
    /// <summary>
    /// The one grid item that currently shows the selection marker, shared by the head and frame
    /// grids; notification handlers act on it.
    /// </summary>
    GameObject selectObj;
    List<GameObject> HeadItemList = new List<GameObject>();
    List<GameObject> FrameItemList = new List<GameObject>();
    Button btnChange;
    /// <summary>
    /// Grid items currently showing the in-use badge for head and frame, so a change can move the
    /// badge off the old one.
    /// </summary>
    GameObject Current_herd, Current_frame;
    /// <summary>
    /// The change-name view instance, if one is open.
    /// </summary>
    GameObject View = null;
    /// <summary>
    /// Head entries with ownership flags, sorted owned-first then by id; drives the head grid.
    /// </summary>
    List<HeadDetail> _head_list = new List<HeadDetail>();
    /// <summary>
    /// Heads in an even row of the staggered grid; odd rows hold one fewer. Stays 1 if not even one
    /// head fits.
    /// </summary>
    int max_head_ = 1;
    /// <summary>
    /// Layout constants: components 0 and 2 sum to the horizontal step (294), and half of 1 plus 3
    /// gives the vertical row step (170).
    /// </summary>
    Vector4 _head_v4 = new Vector4(264, 280, 30, 30);

    public PlayerInfoMediator(GameObject root) : base(NAME)
    {
        _root = root;
        showPnl = _root.transform.Find("showPnl").gameObject;
        infoPnl = _root.transform.Find("infoPnl").gameObject;
        headPnl = _root.transform.Find("headPnl").gameObject;
        framePnl = _root.transform.Find("framePnl").gameObject;
        btnChange = _root.transform.Find("infoPnl/btnChange").GetComponent<Button>();
        // Logical canvas width. For screens wider than about 16:9 the width is scaled from the
        // reference height, e.g. 2400x1080 against 1080 gives 2400. Otherwise it works out to the
        // reference width, e.g. 1600x1200 against 1920 gives 1600/(1600/1920) = 1920.
        float li_width = 0;
        CanvasScaler cs = _root.GetComponent<CanvasScaler>();
        if ((float)Screen.width / (float)Screen.height > 1.775f)
        {
            li_width = cs.referenceResolution.y / Screen.height * Screen.width;
        }
        else
        {
            float f = Screen.width / cs.referenceResolution.x;
            li_width = Screen.width / f;
        }
        GameObject content = GameUtility.GetChild(headPnl, "itemList/Viewport/Content").gameObject;
        // Horizontal space the head panel's left and right offsets take from the canvas.
        float max_left_offset = headPnl.GetComponent<RectTransform>().offsetMin.x + (-headPnl.GetComponent<RectTransform>().offsetMax.x);
        float after_left_width = li_width - max_left_offset - 40f;
        // Reserves the first head plus half a gap; each full step after that adds a head. With
        // 2400 width and 400 offset: 1960-279 = 1681, then 1387, 1093, 799, 505, 211 each add one,
        // and -83 stops, so max_head_ = 6.
        after_left_width -= _head_v4[0] + _head_v4[2] * 0.5f;

        while (after_left_width > 0)
        {
            after_left_width -= _head_v4[0] + _head_v4[2];
            if (after_left_width > 0)
            {
                max_head_++;
            }
        }

        // Space left after the row, e.g. 2400-400-6*294 = 236. Half of it (118) is added to the
        // content's left edge to centre the grid.
        float contentLeftOffset = li_width - max_left_offset - max_head_ * (_head_v4[0] + _head_v4[2]);
        content.GetComponent<RectTransform>().offsetMin = new Vector2(content.GetComponent<RectTransform>().offsetMin.x + contentLeftOffset / 2, content.GetComponent<RectTransform>().offsetMin.y);
        GameUtility.GetChildComponent<Button>(root, "InfoPlane/btnClose").onClick.AddListener(delegate ()
        {
            SimpleLoader.LoadSceneAsync("mainScene", null, LoadSceneMode.Single);
        });

        GameUtility.GetChildComponent<Button>(infoPnl, "btnLast").onClick.AddListener(delegate () 
        {
            SimpleLoader.LoadSceneAsync("ArenaRecordScene", null, LoadSceneMode.Single);
        });

        // Destroys any open change-name view and removes its mediator before loading a new one, so
        // a fresh view and mediator replace the earlier ones.
        btnChange.onClick.AddListener(delegate () {
            if (View != null) 
            {
                GameObject.Destroy(View);
                View = null;
                Facade.RemoveMediator("ChangeNameMediator");
            }

            // The view arrives asynchronously; only then is it parented under this screen and
            // given its own mediator.
            SimpleLoader.InstantiateGameObjectAsync(ABManager.UiMainScenes, "ChangeNameView", delegate (GameObject view) {
                View = view;
                View.GetComponent<Transform>().SetParent(_root.transform, false);
                ChangeNameMediator changeNameMed = new ChangeNameMediator(View);
                Facade.RegisterMediator(changeNameMed);
            });
        });

        GameUtility.GetChildComponent<Button>(infoPnl, "pnlPrivacy/lblService").onClick.AddListener(delegate ()
        {
            SDKManager.Instance.SDKOpenService();
        });

        GameUtility.GetChildComponent<Button>(infoPnl, "pnlPrivacy/lblPrivacy").onClick.AddListener(delegate ()
        {
            SDKManager.Instance.SDKOpenPrivacy();
        });

        GameUtility.GetChildComponent<Button>(infoPnl, "pnlPrivacy/lblChildPrivacy").onClick.AddListener(delegate ()
        {
            SDKManager.Instance.SDKOpenChildPrivacy();
        });

        Button btnCdk = GameUtility.GetChildComponent<Button>(infoPnl, "btnCdk");

        // Tab button 5 opens a yes/no confirm, and a yes runs DeleteAccountCallback.
        Button btn_deleteAccount = GameUtility.GetChildComponent<Button>(root, "typePnl/btnType5");
        btn_deleteAccount.gameObject.SetActive(true);
        btn_deleteAccount.onClick.AddListener(delegate ()
        {
            AlertRequest.Instance.show(AlertRequest.ButtonType.YES_NO, DeleteAccountCallback, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "CancelAccountTip"), string.Empty, string.Empty, true);
        });

        // On these two platforms the CDK button is hidden; elsewhere it opens the CDK scene
        // additively, on top of this screen.
        if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.KR || SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Android_SEAWAY)
        {
            btnCdk.gameObject.SetActive(false);
        }
        else
        {
            btnCdk.onClick.AddListener(delegate () {
                SimpleLoader.LoadSceneAsync("CdkScene", null, LoadSceneMode.Additive);
            });
        }
        
        Text lblTips = infoPnl.transform.Find("lblTips").GetComponent<Text>();

        Image imgCertification = GameUtility.GetChildComponent<Image>(infoPnl, "imgCertification");
        // JP hides the certification badge and shows a different contact line in lblTips.
        if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.JP)
        {
            imgCertification.gameObject.SetActive(false);
            lblTips.text = "support@publisher-one.example";
        }
        else
        {
            imgCertification.gameObject.SetActive(true);
            lblTips.text = "support@publisher-two.example";
        }
        imgCertification.GetComponent<Button>().onClick.AddListener(delegate () {
            // The certification tips show in an alert with only the NO button and no callback.
            AlertRequest.Instance.show(AlertRequest.ButtonType.NO, null, CertificationTips.Instance.GetTips(), string.Empty, string.Empty, true);
        });

        // Wires tabs 1 to 3. btnSelect is declared inside the loop, so each handler captures its
        // own button. The tab number comes from the name's last character, so these names must end
        // in a single digit. Re-clicking the active tab does nothing.
        for (int i = 1; i < 4; ++i)
        {
            Button btnSelect = GameUtility.GetChildComponent<Button>(root, "typePnl/btnType" + i);
            btnSelect.onClick.AddListener(delegate ()
            {
                int type = int.Parse(btnSelect.name.Substring(btnSelect.name.Length - 1));
                if (select_type != type)
                {
                    select_type = type;

                    updateShow();
                }
            });
        }

        // Tab button 4 asks for confirmation and then logs out through quitOk.
        GameUtility.GetChildComponent<Button>(root, "typePnl/btnType4").onClick.AddListener(delegate () {
            AlertRequest.Instance.show(AlertRequest.ButtonType.YES_NO, quitOk, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "QuitGameTips"), string.Empty, string.Empty, true);
        });

        btnBuy = showPnl.transform.Find("btnBuy").GetComponent<Button>();
        // Buy asks for confirmation, then sends the selected head id to RoleProxy; the result
        // comes back as BUY_HEAD_CHANGE.
        btnBuy.onClick.AddListener(delegate ()
        {
            AlertRequest.Instance.show(AlertRequest.ButtonType.YES_NO, delegate () {
                proxy.buyHead(select_head_id);
            }, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BuyHead"), string.Empty, string.Empty, true);
        });
        btnUse = showPnl.transform.Find("btnUse").GetComponent<Button>();
        // Use applies the selection for the active tab. The button is only shown on the head and
        // frame tabs, so tab 1 never reaches here; confirmations arrive as HEAD_CHANGE or
        // FRAME_CHANGE.
        btnUse.onClick.AddListener(delegate ()
        {
            if (select_type == 2)
            {
                proxy.changeHead(select_head_id);
            }
            else if (select_type == 3)
            {
                proxy.changeFrame(select_frame_id);
            }
        });

        proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
        c_proxy = (CardProxy)Facade.RetrieveProxy("CardProxy");

        basic_head_list = proxy.Data.Basic_head_list;
        select_head_id = proxy.Data.info.Head;

        // Ownership is only computed when CardProxy exists; without it _head_list stays empty.
        if(c_proxy != null)
        {
            for (int i = 0; i < basic_head_list.Count; ++i)
            {
                JObject j = basic_head_list[i] as JObject;
                int id = j.Value<int>("id");
                int catalog = j.Value<int>("catalog");

                HeadDetail hItem = new HeadDetail(id, catalog, 0);
                int i_have = 0;

                // Ownership rules by catalog: 1 always owned; 2 needs the card named by the first
                // condition field at or above the level in the second; 3 needs player level at
                // least the condition; 4 needs the head in the player's owned heads; 5 needs
                // payInfo.Money at least the condition. Any other catalog stays unowned.
                switch (catalog)
                {
                    case 1:
                        i_have = 1;
                        break;

                    case 2:
                        string[] str = j.Value<string>("condition").Split(' ');

                        int summon_id = int.Parse(str[0]);
                        Card c = c_proxy.info.GetCardById(summon_id);
                        if (c != null && c.Level >= int.Parse(str[1]))
                        {
                            i_have = 1;
                        }
                        break;

                    case 3:
                        int player_level = j.Value<int>("condition");
                        if (proxy.Data.info.Level >= player_level)
                        {
                            i_have = 1;
                        }
                        break;

                    case 4:
                        if (proxy.Data.GetHeadById(id) != null)
                        {
                            i_have = 1;
                        }
                        break;

                    case 5:
                        int required_rmb = j.Value<int>("condition");
                        if (proxy.Data.payInfo.Money >= required_rmb)
                        {
                            i_have = 1;
                        }
                        break;
                }

                hItem.Have = i_have;
                _head_list.Add(hItem);
            }
        }

        // Owned heads come first, then ascending id. For example, (5 owned), (2 unowned), (3
        // owned) sorts to 3, 5, 2.
        _head_list.Sort(delegate (HeadDetail x, HeadDetail y)
        {
            if (x.Have != y.Have)
            {
                return y.Have.CompareTo(x.Have);
            }
            else
            {
                return x.Head_id.CompareTo(y.Head_id);
            }
        });

        // Sets the preview image with no head id and frame key "1" before the frame data has
        // loaded.
        PlayerHeadUtils.SetHead(showPnl.transform.Find("imgHead").GetComponent<Image>(), null, "1", 0);

        // Frame ownership defaults to owned. Catalog 2 needs player level at least the condition,
        // and catalog 3 needs Month_stamp() above 0. The head grid and first tab display wait for
        // this load.
        SimpleLoader.LoadTextAsync("Json/basic_frame.json", delegate (string dataJson) {
            basic_frame_list = JArray.Parse(dataJson);

            for (int i = 0; i < basic_frame_list.Count; ++i)
            {
                JObject j = basic_frame_list[i] as JObject;

                FrameDetail f = new FrameDetail(j);
                int catalog = j.Value<int>("catalog");

                f.Have = 1;
                if (catalog == 2)
                {
                    string condition = j.Value<string>("condition");
                    if (proxy.Data.info.Level < int.Parse(condition))
                    {
                        f.Have = 0;
                    }
                }
                else if (catalog == 3)
                {
                    if (proxy.Data.Month_stamp() <= 0)
                    {
                        f.Have = 0;
                    }
                }
                frameList.Add(f);
            }

            // List.Sort is not stable, so frames sharing a catalog may not keep their file order.
            frameList.Sort(delegate (FrameDetail x, FrameDetail y)
            {
                return x.Catalog.CompareTo(y.Catalog);
            });

            initHeadPnl();
            updateShow();
        });

        // Tells AccountProxy the current scene, then unloads every other scene.
        AccountProxy account = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
        account.switchScene("PlayerInfoScene");

        GameUtility.UnloadOthersScene("PlayerInfoScene");

    }

    /// <summary>
    /// Logs out of the SDK, blanks the saved login and tip keys, clears role data and returns to
    /// the login scene, then clears activity tips and items.
    /// </summary>
    public void quitOk()
    {
        SDKManager.Instance.SDKLogout();
        XMLManage.Instance.Change("username", "");
        XMLManage.Instance.Change("token", "");
        XMLManage.Instance.Change("TIPS_FRIEND", "");
        XMLManage.Instance.Change("TIPS_MAIL", "");
        
        proxy.clear();
        SimpleLoader.LoadScene("LoginScene");
        ActivityTipsUtils.Instance().Clear();
        ItemManager.Instance.Clear();
    }

    /// <summary>
    /// Saves the uid, nickname and current token under deletion keys, then logs out. The token must
    /// be read before quitOk, which blanks it.
    /// </summary>
    public void DeleteAccountCallback()
    {
        XMLManage.Instance.Change("deleteaccount", SDKManager.Instance.GetUID());
        XMLManage.Instance.Change("nickname", proxy.Data.info.Name);
        XMLManage.Instance.Change("deletetoken", XMLManage.Instance.getVal("token"));

        quitOk();
    }

    /// <summary>
    /// Loads the green (selected) or gray tab sprite asynchronously with a (27,0,28,0) border. The
    /// button is passed to the loader along with the sprite callback.
    /// </summary>
    private void SetButtonSelected(Button btn, bool value)
    {
        if (value) {
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Btn_MainButton_Green", btn, delegate (Sprite sprite) {
                btn.GetComponent<Image>().sprite = sprite;
            }, 100.0f, 1, SpriteMeshType.Tight, new Vector4(27.0f, 0.0f, 28.0f, 0.0f), ".png");   
        } else {
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "Btn_MainButton_Gray", btn, delegate (Sprite sprite) {
                btn.GetComponent<Image>().sprite = sprite;
            }, 100.0f, 1, SpriteMeshType.Tight, new Vector4(27.0f, 0.0f, 28.0f, 0.0f), ".png");
        }
    }

    /// <summary>
    /// Highlights exactly one of tabs 1 to 3 and shows that tab's content. Any select_type other
    /// than 1 or 2 falls through to the frame tab.
    /// </summary>
    public void updateShow()
    {
        if(select_type == 1)
        {
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType1"), true);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType2"), false);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType3"), false);
            updateInfo();
        }
        else if(select_type == 2)
        {
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType1"), false);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType2"), true);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType3"), false);
            updateHead();
        }
        else
        {
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType1"), false);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType2"), false);
            SetButtonSelected(GameUtility.GetChildComponent<Button>(_root, "typePnl/btnType3"), true);
            updateFrame();
        }
    }

    /// <summary>
    /// Shows only the info panel and fills it from role data.
    /// </summary>
    void updateInfo()
    {
        showPnl.SetActive(false);
        infoPnl.SetActive(true);
        headPnl.SetActive(false);
        framePnl.SetActive(false);
        PlayerHeadUtils.Set(infoPnl, proxy.Data.info.Head.ToString(), proxy.Data.info.Frame.ToString());
        infoPnl.transform.Find("lblGuid").GetComponent<Text>().text = proxy.Data.info.GUID.ToString();
        infoPnl.transform.Find("lblExp").GetComponent<Text>().text = proxy.Data.info.Level.ToString();
        Text lblName = infoPnl.transform.Find("lblName").GetComponent<Text>();
        lblName.text = proxy.Data.info.Name;
        // The VIP icon is always hidden here; membership shows only through the name colour from
        // Month_stamp().
        GameUtility.GetChildComponent<Image>(infoPnl, "imgHead/imgVip").gameObject.SetActive(false);
        lblName.color  = ConfigDataUtils.Instance().GetVipNameColor(proxy.Data.Month_stamp() > 0);

        // Assigns the delegate the LocaleForText component uses for its text, and sets the text
        // immediately as well.
        infoPnl.transform.Find("lblMonth").GetComponent<LocaleForText>().getTextMethodDelegate = getMonthTimeTips;
        infoPnl.transform.Find("lblMonth").GetComponent<Text>().text = getMonthTimeTips();

        //认证
        Image ic = GameUtility.GetChildComponent<Image>(infoPnl, "imgCertification");
        
        // The certification badge sprite depends on whether the reported age is at least 18.
        if (CertificationTips.Instance.GetAge() >= 18)
        {
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "main_btn_real_1", ic, delegate (Sprite sprite) {
                ic.sprite = sprite;
            }, ".png");
        }
        else
        {
            SimpleLoader.LoadSpriteAsync(ABManager.ImagesUi, "main_btn_real_2", ic, delegate (Sprite sprite) {
                ic.sprite = sprite;
            }, ".png");
        }

        // Places the badge just right of the name (name x + text length + half badge width + 5),
        // then the change button 54 past the badge's width. CHANGE_NAME_SUCCESS repeats this after
        // a rename.
        int lengh = StringUtils.getTotalLength(lblName);
        ic.transform.localPosition = new Vector3(lblName.transform.localPosition.x + lengh + ic.preferredWidth / 2 + 5, ic.transform.localPosition.y);
        btnChange.transform.localPosition = new Vector3(ic.transform.localPosition.x + ic.preferredWidth + 54, btnChange.transform.localPosition.y);
        
        LadderShowUtils.Instance().ShowLadderPnl(infoPnl.transform.Find("PlayerInfoLadderPnl").gameObject);
        // lblExp was given the player level above; it is overwritten here with Exp.
        infoPnl.transform.Find("lblLevel").GetComponent<Text>().text = proxy.Data.Level.ToString(); ;
        infoPnl.transform.Find("lblExp").GetComponent<Text>().text = proxy.Data.Exp.ToString(); ;
    }

    /// <summary>
    /// Shows the remaining membership time in days, rounded up from a value treated as seconds:
    /// 90000 / 86400 = 1.04, which shows as 2 days. With no time left it shows the MonthEndTips
    /// text.
    /// </summary>
    string getMonthTimeTips()
    {
        string str = LocaleManager.GetStringById(LocaleManager.SYSTEM, "PlayerInfo", "MonthEndTips");
        if (proxy.Data.Month_stamp() > 0)
        {
            str = Math.Ceiling(proxy.Data.Month_stamp() / 86400.0).ToString() + LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Day");
        }
        return str;
    }

    //创建
    void initHeadPnl()
    {
        // Destroys any earlier head items before rebuilding the grid.
        for (int i = 0; i < HeadItemList.Count; ++i)
        {
            GameObject.Destroy(HeadItemList[i]);
        }
        HeadItemList = new List<GameObject>();
        GameObject parent = headPnl.transform.Find("itemList/Viewport/Content").gameObject;

        int len = _head_list.Count;
        int rows = 0;
        // Counts rows for the staggered grid: even rows take max_head_ heads and odd rows one
        // fewer. With 20 heads and 6 per row, len goes 14, 9, 3, -2, giving 4 rows. With one head
        // per row, each head takes its own row.
        if(max_head_ == 1)
        {
            rows = _head_list.Count;
        }
        else
        {
            while (len > 0 && max_head_ > 0)
            {
                if (rows % 2 == 0)
                {
                    len -= max_head_;
                }
                else
                {
                    len -= max_head_ - 1;
                }
                ++rows;
            }
        }
        
        SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "playerInfo_head_item", delegate (GameObject item) {

            // Items go into a new container whose size is set after placement; it is then parented
            // under the scroll content.
            GameObject content = new GameObject();
            RectTransform content_rect = content.AddComponent<RectTransform>();
          
            int itemIndex = 0;
            for (int i = 0; i < rows; ++i)
            {
                int realCount = 0;
                if (max_head_ > 1)
                {
                    if (i % 2 == 0)
                    {
                        realCount = max_head_;
                    }
                    else
                    {
                        realCount = max_head_ - 1;
                    }
                }
                else
                {
                    realCount = max_head_;
                }

                for (int j = 0; j < realCount; ++j)
                {
                    // The last row can be short, so placement stops when the heads run out.
                    if (itemIndex >= _head_list.Count) break;
                    HeadDetail hItem = _head_list[itemIndex];
                    GameObject g = GameObject.Instantiate(item);

                    PlayerHeadUtils.Set(g, hItem.Head_id.ToString(), "1");
                    
                    // Position from the top-left corner: x = j*294 + 132, plus 147 on odd rows for
                    // the stagger; y = i*170 + 140. Row 1, column 0 lands at (279, -310).
                    float item_anchoredPosition_x = j * (_head_v4[0] + _head_v4[2]);
                    float item_anchoredPosition_y = i * (_head_v4[1] * 0.5f + _head_v4[3]) + _head_v4[1] * 0.5f;
                    if (i % 2 == 1)
                    {
                        item_anchoredPosition_x += ((_head_v4[0] + _head_v4[2]) * 0.5f);
                    }
                    item_anchoredPosition_x += (_head_v4[0] * 0.5f);

                    RectTransform t = g.GetComponent<RectTransform>();
                    t.anchoredPosition = new Vector2(item_anchoredPosition_x, -item_anchoredPosition_y);

                    //左上角锚点
                    t.anchorMin = new Vector2(0, 1);
                    t.anchorMax = new Vector2(0, 1);

                    g.GetComponent<Transform>().SetParent(content.GetComponent<Transform>(), false);
                    // Clicking a head records its id, moves the selection marker to it and
                    // refreshes the preview panel.
                    g.GetComponent<Button>().onClick.AddListener(delegate () {
                        select_head_id = hItem.Head_id;
                        ShowSelect(g);
                        updateShowPnl();
                    });

                    // Owned heads lose the lock and gray material, and the one in use gets the
                    // in-use badge and starts selected. Unowned heads keep the lock and take the
                    // shared Gray material.
                    if (hItem.Have == 1)
                    {
                        g.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(false);
                        if (proxy.Data.info.Head == hItem.Head_id)
                        {
                            g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(true);
                            ShowSelect(g);
                            Current_herd = g;
                        }
                        else
                        {
                            g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                        }
                            
                        g.transform.Find("imgHead").GetComponent<Image>().material = null;
                        g.transform.Find("imgHead/Image").GetComponent<Image>().material = null;
                    }
                    else
                    {
                        g.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(true);
                        g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                        g.transform.Find("imgHead").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                        g.transform.Find("imgHead/Image").GetComponent<Image>().material = SingletonAutoMono<LoadPreloadRes>.getInstance().Gray;
                    }
                    
                    HeadItemList.Add(g);
                    ++itemIndex;
                }
            }

            // Content height is one row step per row plus half an item height, e.g. 4*170+140 =
            // 820. Width is the full step times max_head_, e.g. 1764.
            float content_sizeDelta_y = rows * (_head_v4[1] * 0.5f + _head_v4[3]) + _head_v4[1] * 0.5f;

            ScrollRect scroll = headPnl.transform.Find("itemList").GetComponent<ScrollRect>();
            content_rect.sizeDelta = new Vector2((_head_v4[0] + _head_v4[2]) * max_head_, content_sizeDelta_y);
        
            //左上角锚点
            content_rect.anchorMin = new Vector2(0, 1);
            content_rect.anchorMax = new Vector2(0, 1);
            content.transform.SetParent(parent.GetComponent<Transform>(), false);
            // The scroll content keeps its width and takes the grid height, so the list scrolls
            // exactly over all rows.
            scroll.content.sizeDelta = new Vector2(parent.GetComponent<RectTransform>().sizeDelta.x, content_sizeDelta_y);
        });
    }

    //头像
    void updateHead()
    {
        showPnl.SetActive(true);
        infoPnl.SetActive(false);
        headPnl.SetActive(true);
        framePnl.SetActive(false);
        showPnl.transform.Find("imgHead").GetComponent<Image>().color = new Color(255f, 255f, 255f, 255f);

        select_head_id = proxy.Data.info.Head;
        updateShowPnl();
    }

    /// <summary>
    /// Shows the selected head with frame "1" and its description, then decides between Use and
    /// Buy.
    /// </summary>
    void updateShowPnl()
    {
        // Assumes the table entry for head id n is at index n-1.
        JObject j = basic_head_list[select_head_id - 1] as JObject;
        // Falls back to the first list entry when the selected id is not in _head_list.
        HeadDetail hItem = _head_list[0];
        for (int i = 0; i < _head_list.Count; ++i)
        {
            if (_head_list[i].Head_id == select_head_id)
            {
                hItem = _head_list[i];
                break;
            }
        }

        PlayerHeadUtils.Set(showPnl, select_head_id.ToString(), "1");

        showPnl.transform.Find("lblDesc").GetComponent<Text>().text = hItem.Desc;
        LocaleForText localeForText = showPnl.transform.Find("lblDesc").GetComponent<LocaleForText>();
        localeForText.getTextMethodDelegate = hItem.GetDesc;
        localeForText.ArabicTextFix();
        btnBuy.gameObject.SetActive(false);
        btnUse.gameObject.SetActive(false);
        // Use appears only for an owned head that is not already in use. Buy appears only for
        // catalog 4 heads not yet bought.
        if (hItem != null && hItem.Have == 1)
        {
            if(select_head_id != proxy.Data.info.Head)
            {
                btnUse.gameObject.SetActive(true);
            }
        }
        else
        {
            if(j.Value<int>("catalog") == 4 && proxy.Data.GetHeadById(select_head_id) == null)
            {
                btnBuy.gameObject.SetActive(true);
                string condition = j.Value<string>("condition");

                // A catalog 4 condition is "currency price": currency 1, 2 and 3 pick the gold,
                // stone and money icons, and the price goes on the button.
                string[] str = condition.Split(' ');
                int type = int.Parse(str[0]);

                string name = "";
                if (type == 1)
                {
                    name = "Icon_Gold";
                }
                else if (type == 2)
                {
                    name = "Icon_Stone";
                }
                else if (type == 3)
                {
                    name = "Icon_Money";
                }
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesItems, name, btnBuy, delegate (Sprite sprite) {
                    Image img_icon = btnBuy.transform.Find("imgIcon").GetComponent<Image>();
                    img_icon.sprite = sprite;
                    img_icon.SetNativeSize();
                },".png");
                btnBuy.transform.Find("lblVal").GetComponent<Text>().text = str[1];
            }
        }
    }

    //边框
    void updateFrame()
    {
        showPnl.SetActive(true);
        infoPnl.SetActive(false);
        headPnl.SetActive(false);
        framePnl.SetActive(true);

        btnBuy.gameObject.SetActive(false);
        btnUse.gameObject.SetActive(false);

        int player_frame = proxy.Data.info.Frame;
        // Assumes the table entry for frame id n is at index n-1. The last character of its icon
        // name is passed as the frame key.
        JObject j_frame = basic_frame_list[player_frame - 1] as JObject;

        PlayerHeadUtils.Set(showPnl, select_head_id.ToString(), (j_frame.Value<string>("icon")).Substring(j_frame.Value<string>("icon").Length - 1));

        int catalog = j_frame.Value<int>("catalog");
        // frameList is sorted by catalog, so the entry at index n-1 is only a fallback; the loop
        // finds the entry by id.
        FrameDetail fd = frameList[player_frame - 1];
        for (int i = 0; i < frameList.Count; ++i)
        {
            if (player_frame == frameList[i].Frame_id)
            {
                fd = frameList[i];
                break;
            }
        }

        showPnl.transform.Find("lblDesc").GetComponent<Text>().text = fd.Desc;
        LocaleForText localeForText = showPnl.transform.Find("lblDesc").GetComponent<LocaleForText>();
        localeForText.getTextMethodDelegate = fd.GetDesc;
        localeForText.ArabicTextFix();

        // Alpha 0 hides the head image while frames are previewed.
        showPnl.transform.Find("imgHead").GetComponent<Image>().color = new Color(255f, 255f, 255f, 0);

        for (int i = 0; i < FrameItemList.Count; ++i)
        {
            GameObject.Destroy(FrameItemList[i]);
        }

        FrameItemList = new List<GameObject>();
        GameObject parent = GameObject.Find("framePnl/itemList/Viewport/Content");

        SingletonAutoMono<ABManager>.getInstance().LoadPrefabAsync(ABManager.PrefabCommon, "playerInfo_frame_item", delegate (GameObject item) {
            for (int i = 0; i < frameList.Count; ++i)
            {
                FrameDetail f_item = frameList[i];
                GameObject g = GameObject.Instantiate(item);
                // Each item is parented only when its sprite finishes loading, so sibling order
                // follows the order the loads complete.
                SimpleLoader.LoadSpriteAsync(ABManager.ImagesHead,f_item.Icon, g, delegate (Sprite sprite) {
                    Image img_item = g.transform.Find("imgItem").GetComponent<Image>();
                    img_item.sprite = sprite;
                    img_item.SetNativeSize();

                    g.GetComponent<Transform>().SetParent(parent.GetComponent<Transform>(), false);
                },".png");
                
                // Copied into a loop-local so each click handler keeps its own frame id.
                int frame_id = f_item.Frame_id;
                // Clicking a frame previews it with the selected head and shows its description.
                // Use is enabled only for an owned frame that is not already in use.
                g.transform.GetComponent<Button>().onClick.AddListener(delegate () {
                    select_frame_id = frame_id;
                    showPnl.transform.Find("lblDesc").GetComponent<Text>().text = f_item.Desc;

                    LocaleForText lft = showPnl.transform.Find("lblDesc").GetComponent<LocaleForText>();
                    lft.getTextMethodDelegate = f_item.GetDesc;
                    lft.ArabicTextFix();

                    PlayerHeadUtils.Set(showPnl, select_head_id.ToString(), f_item.Icon.Substring(f_item.Icon.Length - 1));
                    if (frame_id != proxy.Data.info.Frame && f_item.Have == 1)
                    {
                        btnUse.gameObject.SetActive(true);
                    }
                    else
                    {
                        btnUse.gameObject.SetActive(false);
                    }
                    ShowSelect(g);
                });
                
                // The frame in use also becomes the initial selection and select_frame_id, so Use
                // targets it until another frame is clicked.
                if (f_item.Have == 1)
                {
                    g.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(false);
                    if (player_frame == frame_id)
                    {
                        select_frame_id = frame_id;
                        g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(true);
                        ShowSelect(g);
                        Current_frame = g;
                    }
                    else
                    {
                        g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                    }
                }
                else
                {
                    g.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(true);
                    g.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                }
                    
                FrameItemList.Add(g);
            }
        });
    }

    /// <summary>
    /// Moves the single selection marker to the given item; both grids share it.
    /// </summary>
    void ShowSelect(GameObject a)
    {
        if (selectObj != null)
        {
            selectObj.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(false);
        }
        selectObj = a;
        selectObj.transform.Find("imgSelect").GetComponent<Image>().gameObject.SetActive(true);
    }

    /// <summary>
    /// Subscribes to the five notifications handled below.
    /// </summary>
    public override IList<string> ListNotificationInterests()
    {
        List<string> messages = new List<string>();
        messages.Add("HEAD_CHANGE");
        messages.Add("FRAME_CHANGE");
        messages.Add("BUY_HEAD_CHANGE");
        messages.Add("ROLE_LEVEL_EXP_CHANGE");
        messages.Add("CHANGE_NAME_SUCCESS");
        return messages;
    }

    public override void HandleNotification(INotification notification)
    {
        switch (notification.Name)
        {
            // Moves the in-use badge from the previous head item to selectObj, the item selected
            // when Use was pressed, and updates the info panel head.
            case "HEAD_CHANGE":
                PlayerHeadUtils.SetHead(infoPnl.transform.Find("imgHead").GetComponent<Image>(), proxy.Data.info.Head.ToString(), null, 0);
                btnUse.gameObject.SetActive(false);
                if (Current_herd != null)
                {
                    Current_herd.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                }

                selectObj.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(true);
                Current_herd = selectObj;
                break;

            // Same badge move for frames, using Current_frame.
            case "FRAME_CHANGE":
                PlayerHeadUtils.SetHead(infoPnl.transform.Find("imgHead").GetComponent<Image>(), null, proxy.Data.info.Frame.ToString(), 0);
                btnUse.gameObject.SetActive(false);
                if(Current_frame != null)
                {
                    Current_frame.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(false);
                }
                selectObj.transform.Find("btnUse").GetComponent<Image>().gameObject.SetActive(true);
                Current_frame = selectObj;
                break;

            // The body is the bought head id. Marks it owned, swaps Buy for Use, and unlocks and
            // un-grays selectObj, the item the purchase started from.
            case "BUY_HEAD_CHANGE":
                int head_id = int.Parse(notification.Body.ToString());
                HeadDetail hItem = null;
                for (int i = 0; i < _head_list.Count; ++i)
                {
                    hItem = _head_list[i];
                    if (hItem.Head_id == head_id)
                    {
                        hItem.Have = 1;
                        break;
                    }
                }
                btnUse.gameObject.SetActive(true);
                btnBuy.gameObject.SetActive(false);
                selectObj.transform.Find("imgLock").GetComponent<Image>().gameObject.SetActive(false);
                selectObj.transform.Find("imgHead").GetComponent<Image>().material = null;
                selectObj.transform.Find("imgHead/Image").GetComponent<Image>().material = null;
                break;

            case "ROLE_LEVEL_EXP_CHANGE":
                infoPnl.transform.Find("lblLevel").GetComponent<Text>().text = proxy.Data.Level.ToString();
                infoPnl.transform.Find("lblExp").GetComponent<Text>().text = proxy.Data.Exp.ToString();
                break;

            // Refreshes the name after a rename and repositions the badge and change button to
            // match its new length.
            case "CHANGE_NAME_SUCCESS":
                Text lblName = infoPnl.transform.Find("lblName").GetComponent<Text>();
                lblName.text = proxy.Data.info.Name;

                Image ic = GameUtility.GetChildComponent<Image>(infoPnl, "imgCertification");
                int lengh = StringUtils.getTotalLength(lblName);
                ic.transform.localPosition = new Vector3(lblName.transform.localPosition.x + lengh + ic.preferredWidth / 2 + 5, ic.transform.localPosition.y);
                btnChange.transform.localPosition = new Vector3(ic.transform.localPosition.x + ic.preferredWidth + 54, btnChange.transform.localPosition.y);
                break;
        }
    }
}
}
