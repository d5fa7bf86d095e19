/*
 * Sends one AMF remote call per doCall and routes the reply back to the caller's callback. doCall
 * adds shared fields to the first payload object, then picks the service name and the target path.
 * DoRequest builds the AMFRequest with AMFReturnAnswer and AMFErroError as its handlers. Transport
 * errors retry through a coroutine with a growing delay, counted in errorIdx; after ErrorLinkTimes
 * failures, ErrorTips shows an alert and records the failure. A reply with error code 0 and
 * errorno 0 is applied to the role, item and card proxies, and its gains are queued for display
 * before the callback runs; other codes raise alerts, may return the player to the login scene,
 * and skip the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using PureMVC.Patterns;
using Ucss;
using AMF;
using UnityEngine.UI;

namespace HotFix_Common
{
    /// <summary>
    /// doCall stores the command, payload, callback and button in fields that the retry and reply
    /// handlers read later, so those handlers always act on the state of the most recent doCall.
    /// </summary>
    public class ServiceRequest
    {
        Action<object> _callBack;
        /// <summary>
        /// Player id given at construction; it is added to the payload only when it is positive.
        /// </summary>
        int guid;
        /// <summary>
        /// Rebuilt on each successful reply to collect the gains that will be displayed.
        /// </summary>
        List<ItemShowDetail> listShow;
        /// <summary>
        /// When false, gains are queued in GetItemManager instead of being shown at once.
        /// </summary>
        bool _isShowGetItem;
        string mCommand;
        /// <summary>
        /// Counts consecutive transport errors and scales the retry delay; it is reset to zero on
        /// any reply and after giving up.
        /// </summary>
        int errorIdx = 0;
        List<object> _data;
        /// <summary>
        /// Greyed while the call is in flight and restored on a reply, a final failure or a
        /// timeout.
        /// </summary>
        Button Btn = null;
        /// <summary>
        /// Number of consecutive transport errors that ends retrying: failures 1 to 4 each schedule
        /// a retry and the fifth gives up, so a call makes at most five attempts.
        /// </summary>
        const int ErrorLinkTimes = 5;
        /// <summary>
        /// Service key passed to UCSS; _target below is the remote method path, in the form
        /// prefix.command.
        /// </summary>
        string serviceName = "";
        string _target = "";
        public ServiceRequest(int _guid)
        {
            guid = _guid;
        }
        /// <summary>
        /// data[0] must be an AMFObject, because every branch adds fields to it. The same list is
        /// resent on each retry, so the fields are added once per doCall, not once per attempt.
        /// With an empty services and bAdvanced true, the payload is filled but nothing is sent
        /// from here.
        /// </summary>
        public void doCall(string command, List<object> data, Action<object> callBack, string services = "", bool isShowGetItem = true, bool bAdvanced = false, Button btn = null)
        {
            _data = data;
            mCommand = command;
            _isShowGetItem = isShowGetItem;
            _callBack = callBack;
            Btn = btn;
            // The grey material is applied only when the preload resources provide one; the
            // handlers later reset the material to null.
            if (Btn != null && LoadPreloadRes.getInstance().Gray != null)
            {
                Btn.GetComponent<Image>().material = LoadPreloadRes.getInstance().Gray;
            }
            (data[0] as AMFObject).Add("locale", LocaleManager.GetCurrentLocaleSuffix());
            // A named service goes to the loginService2 path with only the locale added; the
            // default route also adds platform, guid, versions and account credentials.
            if (services != "")
            {
                _target = "loginService2." + command;
                serviceName = services;
                DoRequest();    
            }
            else
            {
                // A platform value already set by the caller is kept.
                if (!(data[0] as AMFObject).ContainsKey(@"platform"))
                {
                    (data[0] as AMFObject).Add("platform", SDKManager.Instance.GetPlatformName());
                }
                if (guid > 0)
                {
                    (data[0] as AMFObject).Add("guid", guid);    
                }
                (data[0] as AMFObject).Add("app_version", VersionConfig.app_version);
                (data[0] as AMFObject).Add("res_version", VersionConfig.res_version);

                // Credentials are attached only when the AccountProxy is registered, and each one
                // only when it is set: a nonzero sig_uid and a non-empty auth_key.
                AccountProxy accountProxy = Facade.Instance.RetrieveProxy("AccountProxy") as AccountProxy;
                if(accountProxy != null)
                {
                    if (accountProxy.sig_uid != 0)
                    {
                        (data[0] as AMFObject).Add("sig_uid", accountProxy.sig_uid);
                    }
                    if (accountProxy.auth_key != "")
                    {
                        (data[0] as AMFObject).Add("auth_key", accountProxy.auth_key);
                    }
                }
                if (!bAdvanced)
                {
                    // The default route joins the RemoteClient location and the command, e.g.
                    // location "game" with command "role.info" gives "game.role.info".
                    _target  = RemoteClient.Instance.Location  + "." + command;
                    serviceName = RemoteClient.services_local;
                    DoRequest();
                }
            }
        }
        void DoRequest()
        {
            // Each attempt builds a new request from the stored target and payload.
            AMFRequest adequest = new AMFRequest(_target, _data, "");
            adequest.successCallback = AMFReturnAnswer;
            adequest.onError = AMFErroError;
            adequest.timeOut = 10;
            UCSS.DoRequest(serviceName, adequest);
        }
        /// <summary>
        /// Restores the button, shows and records a link error, and removes the transaction from
        /// UCSS.
        /// </summary>
        void OnAMFTimeOut(string transactionId)
        {
            if (Btn != null)
            {
                Btn.GetComponent<Image>().material = null;
            }
            ErrorTips("LinkError", "OnAMFTimeOut");
            UCSS.RemoveTransaction(serviceName, transactionId);
        }
        IEnumerator RetryAfterDelay()
        {
            // The delay grows by 200 ms per error, so errorIdx 1 waits 0.2 s and errorIdx 4 waits
            // 0.8 s; errorIdx * 200 is integer math done before the float division.
            float time = errorIdx * 200 / 1000f;
            yield return new WaitForSeconds(time);
            DoRequest();
        }
        /// <summary>
        /// Shows the loading overlay, except for the heartbeat command, and sets LinkError;
        /// AMFReturnAnswer uses LinkError to close the overlay when a later reply arrives.
        /// </summary>
        void AMFErroError(string error, string transactionId)
        {
            if (mCommand != "heartbeat.read")
            {
                LoadingManager.Instance.show(LocaleManager.GetStringById(LocaleManager.SYSTEM, "ServerLink", "Tips_link_error"));
            }
            RemoteClient.Instance.LinkError = true;
            errorIdx += 1;
            // The failed transaction is removed before any retry, and DoRequest then issues a new
            // request.
            UCSS.RemoveTransaction(serviceName, transactionId);
            if (errorIdx < ErrorLinkTimes)
            {
                CoroutineManager.DoCoroutine(RetryAfterDelay());
            }
            else
            {
                // Resetting the counter lets a later failure cycle start again from the 0.2 s
                // delay.
                errorIdx = 0;
                ErrorTips("LinkError", error);
                LoadingManager.Instance.close();
                if (Btn != null)
                {
                    Btn.GetComponent<Image>().material = null;
                }
            }
        }
        /// <summary>
        /// Runs for every reply, whether or not it reports a service error. It first clears the
        /// link-error state and ungreys the button, then checks three layers in turn: the error
        /// object, the retval and its errorno.
        /// </summary>
        void AMFReturnAnswer(object data, string transactionId)
        {
            // The overlay is closed only if a transport error had shown it.
            if (RemoteClient.Instance.LinkError)
            {
                LoadingManager.Instance.close();
            }
            RemoteClient.Instance.LinkError = false;
            errorIdx = 0;
            if (Btn != null)
            {
                Btn.GetComponent<Image>().material = null;
            }
            // The reply is treated as an AMFObject only when its ToString gives that type name;
            // otherwise it is reported as ReturnValError.
            if (data.ToString() == "AMF.AMFObject")
            {
                AMFObject obj = data as AMFObject;
                if (obj.ContainsKey("error"))
                {
                    AMFObject error = obj["error"] as AMFObject;
                
                    // Error code 0 means the call succeeded at the service level; any other code
                    // goes to the switch below.
                    if (int.Parse(error["code"].ToString()) == 0)
                    {
                        // A retval that is not an AMFObject is passed to the callback unchanged.
                        if (obj["retval"] is AMFObject)
                        {
                            AMFObject retVal = (AMFObject)obj["retval"];
                            if (retVal != null)
                            {
                                // A retval without errorno goes to the callback with no proxy
                                // updates.
                                if (retVal.ContainsKey("errorno"))
                                {
                                    int errorNo = int.Parse(retVal["errorno"].ToString());
                                    RoleProxy mRoleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
                                    // With errorno 0 the callback always runs, but proxy updates
                                    // and the gains list happen only when the RoleProxy is
                                    // registered.
                                    if (errorNo == 0)
                                    {
                                        if (mRoleProxy != null)
                                        {
                                            listShow = new List<ItemShowDetail>();
                                            // dec_ values arrive as positive amounts and are
                                            // negated, e.g. dec_stone 50 calls changeStone(-50).
                                            if (retVal.ContainsKey("dec_stone"))
                                            {
                                                mRoleProxy.changeStone(int.Parse(retVal["dec_stone"].ToString()) * -1);
                                            }
                                            if (retVal.ContainsKey("dec_money"))
                                            {
                                                mRoleProxy.changeMoney(int.Parse(retVal["dec_money"].ToString()) * -1);
                                            }
                                            if (retVal.ContainsKey("dec_gold"))
                                            {
                                                mRoleProxy.changeGold(int.Parse(retVal["dec_gold"].ToString()) * -1);
                                            }
                                            // role_gold sets the total after dec_gold is applied
                                            // and before inc_gold is added, so with role_gold 1000
                                            // and inc_gold 20 the gold ends at 1020.
                                            if (retVal.ContainsKey("role_gold"))
                                            {
                                                mRoleProxy.SetGold(int.Parse(retVal["role_gold"].ToString()));
                                            }
                                            // inc_ currencies are added and listed only when
                                            // positive; zero or negative amounts are ignored. Each
                                            // currency display entry uses a negative id: -2 stone,
                                            // -3 money, -1 gold, -4 card soul.
                                            if (retVal.ContainsKey("inc_stone"))
                                            {
                                                int amount = int.Parse(retVal["inc_stone"].ToString());
                                                if (amount > 0)
                                                {
                                                    mRoleProxy.changeStone(amount);
                                                    listShow.Add(new ItemShowDetail(3, "-2", int.Parse(retVal["inc_stone"].ToString()), -2, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Stone"), "", "frame_2", 4));
                                                }
                                            }
                                            if (retVal.ContainsKey("inc_money"))
                                            {
                                                int amount = int.Parse(retVal["inc_money"].ToString());
                                                if (amount > 0)
                                                {
                                                    mRoleProxy.changeMoney(amount);
                                                    listShow.Add(new ItemShowDetail(3, "-3", int.Parse(retVal["inc_money"].ToString()), -3, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money"), "", "frame_2", 4));
                                                }
                                            }
                                            if (retVal.ContainsKey("inc_gold"))
                                            {
                                                int amount = int.Parse(retVal["inc_gold"].ToString());
                                                if (amount > 0)
                                                {
                                                    mRoleProxy.changeGold(amount);
                                                    listShow.Add(new ItemShowDetail(3, "-1", int.Parse(retVal["inc_gold"].ToString()), -1, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Gold"), "", "frame_2", 4));
                                                }
                                            }
                                            if (retVal.ContainsKey("inc_card_soul"))
                                            {
                                                int amount = int.Parse(retVal["inc_card_soul"].ToString());
                                                if (amount > 0)
                                                {
                                                    mRoleProxy.Data.CardSoul += amount;
                                                    listShow.Add(new ItemShowDetail(3, "-4", int.Parse(retVal["inc_card_soul"].ToString()), -4, LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Chip"), "", "frame_2", 4));
                                                }
                                            }
                                            // inc_item is a comma-separated list of "amount id"
                                            // pairs, e.g. "3 1001,1 2002" adds 3 of item 1001 and
                                            // 1 of item 2002; an item is listed only when AddItem
                                            // returns its detail.
                                            if (retVal.ContainsKey("inc_item"))
                                            {
                                                ItemProxy mItemProxy = (ItemProxy)Facade.Instance.RetrieveProxy("ItemProxy");
                                                string[] items = retVal["inc_item"].ToString().Split(',');
                                                for (int i = 0; i < items.Length; i++)
                                                {
                                                    string[] itemData = items[i].Split(' ');
                                                    int itemId = int.Parse(itemData[1]);
                                                    int amount = int.Parse(itemData[0]);
                                                    ItemDetail itemDetail = mItemProxy.info.AddItem(amount, itemId);
                                                    if (itemDetail != null)
                                                    {
                                                        listShow.Add(new ItemShowDetail(2, amount.ToString(), itemId, -1, itemDetail.Basc.Name, itemDetail.Basc.Desc, "frame_2", 4));
                                                    }
                                                }
                                            }
                                            if (retVal.ContainsKey("dec_card_soul"))
                                            {
                                                int amount = int.Parse(retVal["dec_card_soul"].ToString());
                                                if (amount > 0)
                                                {
                                                    mRoleProxy.Data.CardSoul -= amount;
                                                }
                                            }
                                            // dec_item uses the same "amount id" order as
                                            // inc_item.
                                            if (retVal.ContainsKey("dec_item"))
                                            {
                                                ItemProxy mItemProxy = (ItemProxy)Facade.Instance.RetrieveProxy("ItemProxy");
                                                string[] itemss = retVal["dec_item"].ToString().Split(',');
                                                for (int i = 0; i < itemss.Length; i++)
                                                {
                                                    string[] itemData = itemss[i].Split(' ');
                                                    int itemId = int.Parse(itemData[1]);
                                                    int amount = int.Parse(itemData[0]);
                                                    mItemProxy.info.DecItem(amount, itemId);
                                                }
                                            }
                                            // The level and exp notification is sent whenever
                                            // role_exp_ret is present, even if it holds neither
                                            // level nor exp.
                                            if (retVal.ContainsKey("role_exp_ret"))
                                            {
                                                AMFObject roleExpRet = (AMFObject)retVal["role_exp_ret"];
                                                if (roleExpRet.ContainsKey("level"))
                                                {
                                                    mRoleProxy.Data.SetLevel(int.Parse(roleExpRet["level"].ToString()));
                                                }
                                                if (roleExpRet.ContainsKey("exp"))
                                                {
                                                    mRoleProxy.Data.Exp = int.Parse(roleExpRet["exp"].ToString());
                                                }
                                                Facade.Instance.SendNotification("ROLE_LEVEL_EXP_CHANGE");
                                            }
                                            // Card lists put the id first, as "id amount", the
                                            // reverse of item lists: "501 2" removes 2 of card
                                            // 501. Cards that are not found are skipped.
                                            if (retVal.ContainsKey("dec_card"))
                                            {
                                                string[] cards = retVal["dec_card"].ToString().Split(',');
                                                CardProxy mCardProxy = (CardProxy)Facade.Instance.RetrieveProxy("CardProxy");
                                                for (int i = 0; i < cards.Length; i++)
                                                {
                                                    string[] cardData = cards[i].Split(' ');
                                                    int cardAmount = int.Parse(cardData[1]);
                                                    int cardId = int.Parse(cardData[0]);
                                                    Card mCard = mCardProxy.info.GetCardById(cardId);
                                                    if (mCard != null)
                                                    {
                                                        mCard.Amount -= cardAmount;
                                                    }
                                                }
                                            }
                                            // Each gained card is wrapped in a new Card and handed
                                            // to AddCard; the display entry reads its name,
                                            // description and colour from the card's _base.
                                            if (retVal.ContainsKey("inc_card"))
                                            {
                                                string[] cards = retVal["inc_card"].ToString().Split(',');
                                                CardProxy mCardProxy = (CardProxy)Facade.Instance.RetrieveProxy("CardProxy");
                                                for (int i = 0; i < cards.Length; i++)
                                                {
                                                    string[] cardData = cards[i].Split(' ');
                                                    int cardAmount = int.Parse(cardData[1]);
                                                    int cardId = int.Parse(cardData[0]);
                                                    Card mCard = new Card(0,cardAmount, cardId);
                                                    mCardProxy.info.AddCard(mCard);
                                                    listShow.Add(new ItemShowDetail(2, mCard.Card_id.ToString(), cardAmount, mCard.Card_id, mCard._base.cardName, mCard._base.cardDescription, "frame_1", mCard._base.cardColor));
                                                }
                                            }
                                            // Gains are attached to retval as show_list before the
                                            // callback. They are then shown now, appended to the
                                            // pending GetItemManager list, or made that list when
                                            // none exists.
                                            if (listShow.Count > 0)
                                            {
                                                retVal.Add("show_list", listShow);
                                                if (_isShowGetItem)
                                                {
                                                    GetItemManager.Instance.show(listShow);
                                                }
                                                else if (GetItemManager.Instance.Showlist != null)
                                                {
                                                    for (int i = 0; i < listShow.Count; i++)
                                                    {
                                                        (GetItemManager.Instance.Showlist as List<ItemShowDetail>).Add(listShow[i]);
                                                    }
                                                }
                                                else
                                                {
                                                    GetItemManager.Instance.Showlist = listShow;
                                                }
                                            }
                                        }
                                        _callBack(retVal);
                                    }
                                    else
                                    {
                                        // A nonzero errorno is an application error: the message
                                        // comes from the ERROR locale table keyed by the number,
                                        // and the callback is not called.
                                        string logg = LocaleManager.GetStringById(LocaleManager.ERROR, null, errorNo.ToString());
                                        string back = "errorno： " + errorNo.ToString()
                                                + "------" + mCommand
                                                + "|";
                                        // The log line lists every non-null field of the sent
                                        // payload, e.g. "errorno： 5------role.info| guid : 12 ; ".
                                        foreach (DictionaryEntry item in _data[0] as AMFObject)
                                        {
                                            if (item.Value != null)
                                            {
                                                back = back + " " + item.Key.ToString() + " : " + item.Value.ToString() + " ; ";
                                            }
                                        }
                                        UnityTools.Log(back);
                                        // Errorno 93 gets a two-button alert: the first action
                                        // opens the app market and the second quits through the
                                        // SDK. Every other errorno gets a one-button alert.
                                        if (errorNo == 93)
                                        {
                                            AlertRequest.Instance.show(
                                                AlertRequest.ButtonType.TWO,
                                                () =>
                                                {
                                                    UnityTools.Log("前往市场");
                                                    SDKManager.Instance.LaunchAppMarket();
                                                },
                                                () =>
                                                {
                                                    UnityTools.Log("退出游戏");
                                                    SDKManager.Instance.SDKQuit();
                                                },
                                                logg,
                                                LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "AppMarket"),
                                                "",
                                                LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "ExitGame"),
                                                "",
                                                false
                                            );
                                        }
                                        else
                                        {
                                            AlertRequest.Instance.show(
                                                AlertRequest.ButtonType.ONE,
                                                null,
                                                logg
                                                );
                                        }
                                        Facade.Instance.SendNotification("SERVICE_LINK_ERROR");
                                    }
                                }
                                else
                                {
                                    _callBack(retVal);
                                }
                            }
                            else
                            {
                                _callBack(retVal);
                            }
                        }
                        else
                        {
                            _callBack(obj["retval"]);
                        }
                    }
                    else
                    {
                        // Any nonzero error code sends SERVICE_LINK_ERROR and stores the server
                        // message under errorMsg in PlayerPrefs before the reaction is chosen.
                        Facade.Instance.SendNotification("SERVICE_LINK_ERROR");
                        PlayerPrefs.SetString("errorMsg", error["msg"].ToString());
                        switch (int.Parse(error["code"].ToString()))
                        {
                            // Codes 2 and 7 only show the message, with an empty confirm action.
                            case 2:
                            case 7:
                                {
                                    AlertRequest.Instance.show(
                                        AlertRequest.ButtonType.ONE,
                                        () =>
                                        {

                                        },
                                        error["msg"].ToString()
                                    ); 
                                }
                                break;
                            // Codes 3 and 8 clear the stored token, log out of the SDK and set
                            // LinkError. On platforms other than ZS, the role is cleared and the
                            // login scene loaded after the alert is confirmed; on ZS this happens
                            // at once.
                            case 3:
                            case 8:
                                {
                                    XMLManage.Instance.Change("token", "");
                                    SDKManager.Instance.SDKLogout();
                                    RemoteClient.Instance.LinkError = true;
                                    if (SDKManager.Instance.GetPlatformId() != SDKBase.Platform.ZS)
                                    {
                                        AlertRequest.Instance.show(
                                            AlertRequest.ButtonType.ONE,
                                            () =>
                                            {
                                                RoleProxy mRoleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
                                                mRoleProxy.clear();
                                                SimpleLoader.LoadScene("LoginScene");
                                            },
                                            error["msg"].ToString()
                                        );
                                    }
                                    else
                                    {
                                        RoleProxy mRoleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
                                        mRoleProxy.clear();
                                        SimpleLoader.LoadScene("LoginScene");
                                    }
                                }
                                break;
                            // Code 11 clears the token now; confirming the alert calls
                            // Application.Quit, then clears the role and loads the login scene.
                            case 11:
                                {
                                    XMLManage.Instance.Change("token", "");
                                    AlertRequest.Instance.show(
                                         AlertRequest.ButtonType.ONE,
                                         () =>
                                         {
                                             Application.Quit();
                                             RoleProxy mRoleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
                                             mRoleProxy.clear();
                                             SimpleLoader.LoadScene("LoginScene");
                                         },
                                         error["msg"].ToString()
                                     ); 
                                }
                                break;
                            // Code 12 sets LinkError now, and clears the token and role and loads
                            // the login scene only when the alert is confirmed.
                            case 12:
                                {
                                    RemoteClient.Instance.LinkError = true;
                                    AlertRequest.Instance.show(
                                        AlertRequest.ButtonType.ONE,
                                        () =>
                                        {
                                            XMLManage.Instance.Change("token", "");
                                            RoleProxy mRoleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
                                            mRoleProxy.clear();
                                            SimpleLoader.LoadScene("LoginScene");
                                        },
                                        error["msg"].ToString()
                                    ); 
                                }
                                break;
                            // Other codes show the message only.
                            default:
                                AlertRequest.Instance.show(
                                         AlertRequest.ButtonType.ONE,
                                         () =>
                                         {

                                         },
                                         error["msg"].ToString()
                                     ); 
                                break;
                        }
                    }
                }
                else
                {
                    // A reply without an error object is dumped for debugging and reported as
                    // ReturnError, with its field values appended.
                    RemoteClient.DebugAmfObject(obj);
                    ErrorTips("ReturnError", "returnError", data as AMFObject);
                }
            }
            else
            {
                // For a reply that is not an AMFObject the cast gives null, so ErrorTips appends
                // no fields.
                ErrorTips("ReturnValError", "returnError", data as AMFObject);
            }
        }
        /// <summary>
        /// Common failure path. It shows an alert with the localized TipsStr text, except for the
        /// heartbeat, scene-switch and link-error commands, and always sends SERVICE_LINK_ERROR. It
        /// then records the error in JsonLocalManage with each non-null reply value appended, e.g.
        /// "returnError - x - y".
        /// </summary>
        void ErrorTips(string TipsStr, string error, AMFObject obj = null)
        {
            if (mCommand != "heartbeat.read" && mCommand != "account.switchScene" && mCommand != "account.linkErro")
            {
                AlertRequest.Instance.show(AlertRequest.ButtonType.TWO, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", TipsStr));
            }
            Facade.Instance.SendNotification("SERVICE_LINK_ERROR");
            if (obj != null)
            {
                foreach (DictionaryEntry item in obj)
                {
                    if (item.Value != null)
                    {
                        error = error + " - " + item.Value.ToString();
                    }
                }
            }
            JsonLocalManage.Instance.Change(error, TipsStr, mCommand);
        }
    }
}
