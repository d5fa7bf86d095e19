/*
 * Drives the detail window for the card whose id is read from CardInfoRequest. The constructor
 * wires the close, make and level-up buttons, starts an async load of a Spine level-up effect, and
 * fills the view through Show and UpdateTips. Show reads the card from CardProxy, or uses a
 * placeholder when the player lacks it, and writes the name, description, level-up cost, per-level
 * texts, unit stats and battle preview. A level-up click only sends CardProxy.level_up; the view
 * redraws when a success notification arrives, and on level-up success the effect plays once
 * before OnCompletes hides it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AMF;
using HotFix_Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    public class CardInfoMediator : Mediator
    {
        public new const string NAME = "CardInfoMediator";
        private int click_card_id;
        private CardProxy proxy;
        private Card c;
        private GameObject LevelUp;
        private GameObject Card_Item;

        #region UI objects

        private GameObject _root;

        #endregion

        private bool bRemove;
        Button BtnLevelUp;
        RoleProxy roleProxy;
        public CardInfoMediator(GameObject root) : base(NAME)
        {
            // The battle-exit flag is cleared while this window lives; OnRemove sets it true
            // again.
            GameData.g_bBattleExit = false;
            _root = GameUtility.GetChild(root, "frmWindow").gameObject;
            _root.GetChildComponent<Button>("btnClose")
                .onClick.AddListener(() => { GameUtility.UnloadScene("CardInfoScene"); });
            Card_Item = _root.transform.Find("card_item").gameObject;

            // Empty holder parented under card_item so the effect sits over the card; the loaded
            // skeleton is attached to it once the async load finishes.
            LevelUp = new GameObject();
            LevelUp.transform.SetParent(Card_Item.transform, false);
            // Runs when the effect asset has loaded; if the mediator was already removed it
            // returns without touching the holder.
            Action<SkeletonGraphic> finish = (sa) =>
            {
                if (bRemove)
                {
                    return;
                }

                sa.transform.SetParent(LevelUp.transform);
                LevelUp.transform.localPosition = Vector3.zero;
                LevelUp.transform.localScale = Vector3.one * 1.25f;
                LevelUp.name = "levelUp";
                // The effect stays hidden until CARD_LEVEL_UP_SUCCESS shows it.
                LevelUp.SetActive(false);
                LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
            };

            SpineUtils.AddToUIAsync(LevelUp, ABManager.PrefabCommon, "levelUp", finish, "skeletongraphicdefault");
            
            // The id is read once, so the window shows this one card for its whole life.
            click_card_id = CardInfoRequest.Instance.CardId;

            proxy = (CardProxy) Facade.RetrieveProxy("CardProxy");
            roleProxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            _root.GetChildComponent<Button>("btnMake").onClick.AddListener(() =>
            {
                SimpleLoader.LoadSceneAsync("CardMakeScene", null, (LoadSceneMode.Additive), false);
            });

            // BtnLevelUp must be assigned before Show and UpdateTips run below, since both use it.
            BtnLevelUp = _root.GetChildComponent<Button>("btnLevelUp");


            // The card is fetched again on each click so the check uses current data; cards not
            // owned or already at level 3 send no request.
            BtnLevelUp.onClick.AddListener(() =>
            {
                c = proxy.info.GetCardById(click_card_id);
                if (c is not null)
                {
                    if (c.Level < 3)
                    {
                        proxy.level_up(click_card_id);
                    }
                }
            });
            Show();
            UpdateTips();

            // Making CardInfoScene the active scene makes Unity place newly created objects in it.
            Scene scene = SceneManager.GetSceneByName("CardInfoScene");
            SceneManager.SetActiveScene(scene);
            CardInfoRequest.Instance.IsShow = false;

            // Tells NavHelpMediator that this card detail view is now open.
            Facade.SendNotification("NavHelpMediator.WINDOW_OPEN", "MAIN_CardDetailView_OPEN");
        }

        private void Show()
        {
            // When the player does not own the card, a placeholder Card is built from the id so
            // its base data can still be shown.
            c = proxy.info.GetCardById(click_card_id);
            if (c is null)
            {
                c = new Card(0,0, click_card_id);
            }
            
            // The level-up button appears only when at least one copy is held.
            if (c.Amount > 0)
            {
                 BtnLevelUp.gameObject.SetActive(true);
            }
            else
            {
                BtnLevelUp.gameObject.SetActive(false);
            }
            
            int curr_level = c.Level;
            _root.GetChildComponent<Text>("title/lblName").text = c._base.cardName;

            var card_item = Card_Item.transform.Find("cardPnl").gameObject;
            CardPnlSetUtils.Set(card_item, c, c.Amount);

            TextNewlineNumber tnn = new TextNewlineNumber(_root.GetChildComponent<Text>("lblDesc"),1.0f);
            tnn.SetTextContent(c._base.cardDescription);

            
            // The requirement table is indexed by energy minus one, so a card with energy 3 uses
            // entry 2; inside it, the entry at the current level holds the next level's cost, e.g.
            // level 1 reads req_data[1].
            var index = c._base.cardEnergy - 1;
            JArray req_data = (JArray)proxy.info.card_level_req_list[index];
            // Level 3 is the cap: below it the money cost is shown, at it the cost parts are
            // hidden and the tips label is shown instead.
            if (curr_level < 3)
            {
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblTips").gameObject.SetActive(false);
                _root.GetChildComponent<Image>("btnLevelUp/imgIcon").gameObject.SetActive(true);


                JObject level_req = (JObject)req_data[curr_level];
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblVal").text = level_req.Value<int>("money").ToString();

                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblVal").gameObject.SetActive(true);
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/imgText").gameObject.SetActive(true);
            }
            else
            {
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblTips").gameObject.SetActive(true);
                _root.GetChildComponent<Image>("btnLevelUp/imgIcon").gameObject.SetActive(false);
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblVal").text = "0";
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/lblVal").gameObject.SetActive(false);
                _root.GetChildComponent<TextMeshProUGUI>("btnLevelUp/imgText").gameObject.SetActive(false);
            }
            
            card_item.transform.Find("Mask/imgHead").GetComponent<Image>().gameObject.SetActive(true);

            var cardLevelList = c._base.cardLevelList;
            // Panels levelPnl1 to levelPnl3 pair with cardLevelList[0] to [2]; a panel is unlocked
            // and green when the current level reaches its number, so at level 2 panels 1 and 2
            // unlock and panel 3 stays locked and blue.
            for (int i = 1; i <= 3; i++)
            {
                var levelOBJ = _root.transform.Find("levels/levelPnl" + i).gameObject;

                var cardLevel = cardLevelList[i - 1];
                TextNewlineNumber tnn2 = new TextNewlineNumber(levelOBJ.transform.Find("lblDesc").GetComponent<Text>(),1.0f);
                tnn2.SetTextContent(cardLevel.desc);

                if (curr_level >= i)
                {
                    levelOBJ.GetComponent<SkillCheckOn>().SetSkillLock(false);
                    levelOBJ.transform.Find("lblDesc").GetComponent<Text>().color = new Color32(159,255,159,255);
                }
                else
                {
                    levelOBJ.GetComponent<SkillCheckOn>().SetSkillLock(true);
                    levelOBJ.transform.Find("lblDesc").GetComponent<Text>().color = new Color32(118,199,255,255);
                }
               
            }

            // Stats come from the unit base that shares the card's id.
            var unit = UnitManager.Instance.getUnitBaseById(click_card_id);
            //分别获取数值
            _root.GetChildComponent<Text>("attributes/attPnl/lblVal").GetComponent<Text>().text =
                unit.unitAtkDescription;
            _root.GetChildComponent<Text>("attributes/aSpeedPnl/lblVal").GetComponent<Text>().text =
                unit.unitAtkSpeed.ToString();
            _root.GetChildComponent<Text>("attributes/hpPnl/lblVal").GetComponent<Text>().text =
                unit.unitHp.ToString();
            _root.GetChildComponent<Text>("attributes/atkDistancePnl/lblVal").GetComponent<Text>().text =
                unit.AtkDistanceDescription;

            // GameObject.Find searches every loaded scene for "Map"; the battle string is set only
            // when that object has a CardInfoBattleView.
            CardInfoBattleView battleView = GameObject.Find("Map").GetComponent<CardInfoBattleView>();
            if (battleView != null)
            {
                battleView.SetBattleString(c._base.BattleView);
            }
        }

        /// <summary>
        /// Shows the frame around the level-up button when CardShowTips, given the level table and
        /// the player's Stone count, returns true; nothing changes for a card not owned.
        /// </summary>
        private void UpdateTips()
        {
            c = proxy.info.GetCardById(click_card_id);

            if (c is not null)
            {
                var is_show = c.CardShowTips(proxy.info.card_level_req_list,roleProxy.Data.Stone);
                if (is_show)
                {
                    BtnLevelUp.transform.Find("frame").gameObject.SetActive(true);
                }
                else
                {
                    BtnLevelUp.transform.Find("frame").gameObject.SetActive(false);
                }
            }
        }


        public override IList<string> ListNotificationInterests()
        {
            var listNotifications = new List<string>();
            listNotifications.Add("CARD_LEVEL_UP_SUCCESS");
            listNotifications.Add("CARD_COMPOSE_SUCCESS");
            listNotifications.Add("CARD_FENJIE_SUCCESS");
            return listNotifications;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                // Redraws first so the new level shows under the effect, then plays the effect,
                // counts novice quest "8" by one, and recomputes the tips since level and stone
                // changed.
                case "CARD_LEVEL_UP_SUCCESS":
                    AudioManager.Am.PlaySound("upgrade_success.wav");
                    Show();
                    LevelUp.gameObject.SetActive(true);
                    LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
                    // OnCompletes removes this handler again, so each play hides the effect once.
                    LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete += OnCompletes;
                    QuestProxy questProxy = (QuestProxy) Facade.RetrieveProxy("QuestProxy");
                    questProxy.updateNovice("8", 1);
                    UpdateTips();
                    break;
                case "CARD_COMPOSE_SUCCESS":
                    Show();
                    break;
                // Break-down only changes the amount, so just the card panel is refreshed.
                case "CARD_FENJIE_SUCCESS":
                    c = proxy.info.GetCardById(click_card_id);
                    CardPnlSetUtils.Set(Card_Item.transform.Find("cardPnl").gameObject, c, c.Amount);
                    break;
            }
        }


        /// <summary>
        /// Unsubscribes itself before hiding, so the next level-up adds one fresh handler.
        /// </summary>
        private void OnCompletes(Spine.TrackEntry entry)
        {
            LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete -= OnCompletes;

            LevelUp.gameObject.SetActive(false);
        }

        public override void OnRemove()
        {
            // Makes a still-pending effect load return early in its callback.
            bRemove = true;
            // Sets the GameData pause, battle-exit and battle-end flags on leaving.
            GameData.g_bPause = true;
            GameData.g_bBattleExit = true;
            GameData.g_bBattleEnd = true;
        }

        #region UI methods

        #endregion
    }
}
