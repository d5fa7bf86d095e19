/*
 * Runs the compose and break-down window for the card whose id is read from CardInfoRequest. Show
 * draws the card panel, description and the costs from the "card_chip_info" config row for the
 * card's energy. A compose click sets bShowAnimation and calls CardProxy.compose; the success
 * notification keeps the reply, blocks closing through bColose and plays the Spine effect, whose
 * completion handler redraws, shows the reward items and reopens clicks and closing. A break-down
 * click calls fenjie only when more than one copy is held, and its success just redraws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AMF;
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace HotFix_View
{
    public class CardMakeMediator : Mediator
    {
        public new const string NAME = "CardMakeMediator";
        private int click_card_id;
        private CardProxy proxy;
        private Card c;

        #region UI objects

        private GameObject _root;

        #endregion

        /// <summary>
        /// Holds the compose reply from its success notification until OnCompletes reads its
        /// show_list.
        /// </summary>
        private AMFObject retval;

        /// <summary>
        /// True from a compose click until its effect ends or the request fails; blocks both
        /// compose and break-down clicks.
        /// </summary>
        private bool bShowAnimation = false;

        private GameObject pnlHecheng;
        private GameObject pnlSell;

        private GameObject card_item_1;
        private GameObject LevelUp;
        private bool bRemove;
        private QuestProxy questProxy;

        /// <summary>
        /// False only between a compose success and the end of its effect, so the window cannot be
        /// closed mid-effect.
        /// </summary>
        private bool bColose = true;

        public CardMakeMediator(GameObject root) : base(NAME)
        {
            _root = root.transform.Find("window").gameObject;

            _root.GetChildComponent<Button>("btnClose").onClick.AddListener(() =>
            {
                if (bColose)
                {
                    GameUtility.UnloadScene("CardMakeScene");
                }
            });

            click_card_id = CardInfoRequest.Instance.CardId;


            card_item_1 = _root.transform.Find("card_item_1").gameObject;

            // Same effect holder as the card detail window: hidden until a compose success,
            // parented over the card.
            LevelUp = new GameObject();
            LevelUp.transform.SetParent(card_item_1.transform, false);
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
                LevelUp.SetActive(false);
                LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
            };

            SpineUtils.AddToUIAsync(LevelUp, ABManager.PrefabCommon, "levelUp", finish, "skeletongraphicdefault");

            proxy = (CardProxy) Facade.RetrieveProxy("CardProxy");
            questProxy = (QuestProxy) Facade.RetrieveProxy("QuestProxy");

            pnlHecheng = _root.transform.Find("pnlHecheng").gameObject;
            pnlSell = _root.transform.Find("pnlSell").gameObject;
            _root.transform.Find("btnHecheng").GetComponent<Button>().onClick.AddListener(() =>
            {
                // bShowAnimation is set here and cleared in OnCompletes, or when the request
                // fails. Until then, both compose and break-down clicks are ignored.
                if (!bShowAnimation)
                {
                    bShowAnimation = true;
                    proxy.compose(click_card_id);
                }
            });


            // Break-down does not set bShowAnimation; c is set by Show in the constructor, so its
            // Amount is read from the last redraw.
            _root.transform.Find("btnFenjie").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (!bShowAnimation)
                {
                    // At least one copy must remain, so one copy alone shows an alert instead.
                    if (c.Amount > 1)
                    {
                        proxy.fenjie(click_card_id);
                    }
                    else
                    {
                        AlertRequest.Instance.show(AlertRequest.ButtonType.OK, null,
                            LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "SellCardTips"));
                    }
                }
            });


            Show();
        }


        private void Show()
        {
            c = proxy.info.GetCardById(click_card_id);
            // A placeholder stands in for a card not owned, marked bHave false so the panel can
            // show it that way.
            if (c is null)
            {
                c = new Card(0, 0, click_card_id);
                c.bHave = false;
            }

            RoleProxy roleProxy = (RoleProxy) Facade.RetrieveProxy("RoleProxy");
            
            
            // The config is a list of rows indexed by energy minus one, so energy 2 reads row 1;
            // in a row, index 3 fills the compose requirement and index 2 the break-down gain.
            var cost_config = ConfigDataUtils.Instance().GetVal("card_chip_info") as object[];
            var lv_data = cost_config[c._base.cardEnergy - 1] as object[];

            var card_item1 = card_item_1.transform.Find("cardPnl").gameObject;
            CardPnlSetUtils.Set(card_item1, c, c.Amount);

            _root.GetChildComponent<Text>("pnlText/lblDesc").text = c._base.cardDescription;
            pnlHecheng.GetChildComponent<Text>("lblReq").text = lv_data[3].ToString();
            pnlSell.GetChildComponent<Text>("lblGet").text = lv_data[2].ToString();
        }

        /// <summary>
        /// Redraws, unsubscribes itself, shows the rewards listed in the stored reply, then
        /// releases the click lock and allows closing again.
        /// </summary>
        private void OnCompletes(Spine.TrackEntry entry)
        {
            Show();
            LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete -= OnCompletes;
            GetItemManager.Instance.show(retval["show_list"], null);
            bShowAnimation = false;
            LevelUp.gameObject.SetActive(false);
            bColose = true;
        }

        public override IList<string> ListNotificationInterests()
        {
            var listNotifications = new List<string>();
            listNotifications.Add("CARD_COMPOSE_SUCCESS");
            listNotifications.Add("CARD_FENJIE_SUCCESS");
            listNotifications.Add("SERVICE_LINK_ERROR");

            return listNotifications;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "CARD_COMPOSE_SUCCESS":
                    AudioManager.Am.PlaySound("compose_success.wav");
                    retval = notification.Body as AMFObject;
                    // Closing is blocked from here until OnCompletes.
                    bColose = false;
                    LevelUp.gameObject.SetActive(true);
                    LevelUp.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false);
                    LevelUp.GetComponent<SkeletonGraphic>().AnimationState.Complete += OnCompletes;
                    questProxy.updateNovice("12", 1);
                    break;

                case "CARD_FENJIE_SUCCESS":
                    AudioManager.Am.PlaySound("resolve_success.wav");
                    // Break-down plays no effect, so it redraws at once and counts novice quest
                    // "10".
                    Show();
                    questProxy.updateNovice("10", 1);
                    break;

                case "SERVICE_LINK_ERROR":
                    // A refused compose sends no success, so clicks are taken again; a failure
                    // while the effect plays leaves that to OnCompletes.
                    if (bColose)
                    {
                        bShowAnimation = false;
                    }
                    break;
            }
        }

        public override void OnRemove()
        {
            // Only flags removal, so a still-pending effect load returns early in its callback.
            bRemove = true;
        }

        #region UI methods

        #endregion
    }
}
