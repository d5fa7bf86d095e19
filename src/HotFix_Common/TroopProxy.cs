using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;

namespace HotFix_Common
{
    /// <summary>
    /// The player's troops (card decks), one per race. A troop's cards travel as comma-separated
    /// "cardId amount" pairs, the form the troop screen saves; an empty troop has none.
    /// </summary>
    public class TroopProxy : Proxy
    {
        public new const string NAME = "TroopProxy";
        /// <summary>Sent with the List&lt;TroopInfo&gt; read.</summary>
        public const string GET_TROOP_OK = "GET_TROOP_OK";
        public const string TROOP_SAVE_OK = "TROOP_SAVE_OK";

        public List<TroopInfo> list { get; set; }

        public TroopProxy() : base(NAME)
        {
            list = new List<TroopInfo>();
        }

        public void GetTroop()
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            param.Add(info);
            RemoteClient.Instance.doCall("troop.getList", param, this.GetTroopCallBack);
        }

        /// <summary>The reply's "list" holds each troop's id, race, name and cards.</summary>
        void GetTroopCallBack(object data)
        {
            List<TroopInfo> troops = new List<TroopInfo>();
            IEnumerable entries = (data as Hashtable)["list"] as IEnumerable;
            if (entries != null)
            {
                foreach (object entry in entries)
                {
                    Hashtable t = (Hashtable)entry;
                    int troop_id = int.Parse(t["id"].ToString());
                    troops.Add(new TroopInfo(troop_id, int.Parse(t["race"].ToString()),
                        ParseCards(troop_id, t["cards"]?.ToString() ?? ""), t["name"].ToString()));
                }
            }
            list = troops;
            SendNotification(GET_TROOP_OK, list);
        }

        static List<TroopDetail> ParseCards(int troop_id, string cards)
        {
            List<TroopDetail> details = new List<TroopDetail>();
            foreach (string pair in cards.Split(','))
            {
                if (pair.Trim().Length == 0)
                {
                    continue;
                }
                string[] parts = pair.Trim().Split(' ');
                details.Add(new TroopDetail(troop_id, int.Parse(parts[0]), int.Parse(parts[1])));
            }
            return details;
        }

        /// <summary>The troop with this id, or null before GetTroop has answered.</summary>
        public TroopInfo getTroopInfoById(int troop_id)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Troop_id == troop_id)
                {
                    return list[i];
                }
            }
            return null;
        }

        /// <summary>Saves a troop's cards, "cardId amount" pairs joined by commas.</summary>
        public void saveTroop(int troop_id, string cards)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", troop_id);
            info.Add("cards", cards);
            param.Add(info);
            RemoteClient.Instance.doCall("troop.save", param, (data) =>
            {
                TroopInfo troop = getTroopInfoById(troop_id);
                if (troop != null)
                {
                    troop.Troop_list = ParseCards(troop_id, cards);
                }
                SendNotification(TROOP_SAVE_OK, troop_id);
            });
        }
    }
}
