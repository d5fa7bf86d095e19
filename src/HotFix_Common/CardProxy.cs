/*
 * Keeps the player's cards. init loads the card level requirement table from JSON, then fetches
 * the card list; CardCallBack builds Card objects and signals PROXY_INIT_SUCCESS. The other
 * actions send one card id. A level-up is applied to the local info, while fenjie and compose only
 * forward the raw reply. getList makes no server call.
 */
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using AMF;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class CardProxy : Proxy
    {
        public const string CARD_GET_LIST_SUCCESS = "CARD_GET_LIST_SUCCESS";
        public const string CARD_LEVEL_UP_SUCCESS = "CARD_LEVEL_UP_SUCCESS";
        public const string CARD_FENJIE_SUCCESS = "CARD_FENJIE_SUCCESS";
        public const string CARD_COMPOSE_SUCCESS = "CARD_COMPOSE_SUCCESS";

        public new const string NAME = "CardProxy";

        /// <summary>
        /// Created by init and holding both the requirement table and the card list.
        /// </summary>
        public CardInfo info { get; set; }

        public CardProxy() : base(NAME)
        {
        }

        public void init()
        {
            info = new CardInfo();
            // The card.getList request goes out only from inside this load callback, so
            // card_level_req_list is filled before any card arrives.
            SimpleLoader.LoadTextAsync("Json/basic_card_level_req.json", delegate (string dataJson)
            {
                info.card_level_req_list = JArray.Parse(dataJson);
                List<object> l = new List<object>();
                AMFObject o = new AMFObject();
                l.Add(o);
                RemoteClient.Instance.doCall("card.getList", l, CardCallBack);
            });
        }

        private void CardCallBack(object data)
        {
            List<Card> l = new List<Card>();
            // A reply that is not enumerable leaves the list empty, and the init notification is
            // still sent.
            var list = data as IEnumerable;
            if (list != null)
            {
                // The explicit foreach type casts each element, so a non-AMF entry throws
                // InvalidCastException.
                foreach (AMFObject o in list)
                {
                    // Each field goes through ToString then int.Parse, so a level stored as 2
                    // becomes "2" and then 2, while non-numeric text throws FormatException.
                    var c = new Card(
                     int.Parse(o["level"].ToString())
                        , int.Parse(o["amount"].ToString())
                        , int.Parse(o["card_id"].ToString()));
                    // Cards whose _base is null are left out of the list.
                    if (c._base != null) 
                    {
                        l.Add(c);
                    }
                }
            }
            // Replaces the whole list instead of merging with an earlier one.
            info.Card_list = l;
            SendNotification("PROXY_INIT_SUCCESS", "CardProxy init");
        }

        public void getList()
        {
            // Listeners read the already loaded info.Card_list.
            SendNotification(CARD_GET_LIST_SUCCESS);
        }

        public void level_up(int card_id)
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("id", card_id);
            l.Add(o);
            RemoteClient.Instance.doCall("card.levelUp", l, CardLevelUpBack);
        }

        private void CardLevelUpBack(object data)
        {
            var o = (AMFObject)data;
            // Uses the id echoed in the reply, not the argument that was sent.
            var id = int.Parse(o["id"].ToString());
            // Updates the local copy, so no new card.getList is needed.
            info.LevelUp(id);
            SendNotification(CARD_LEVEL_UP_SUCCESS, id);
        }

        public void fenjie(int id)
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("id", id);
            l.Add(o);
            RemoteClient.Instance.doCall("card.fenjie", l, CardFenjieBack);
        }

        private void CardFenjieBack(object data)
        {
            SendNotification(CARD_FENJIE_SUCCESS, data);
        }

        public void compose(int id)
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("id", id);
            l.Add(o);
            RemoteClient.Instance.doCall("card.compose", l, CardComposeBack, "", false, false);
        }

        private void CardComposeBack(object data)
        {
            SendNotification(CARD_COMPOSE_SUCCESS, data);
        }
    }
}
