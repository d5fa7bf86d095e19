/*
 * Fetches paged rankings for the arena ladder and for adventure mode and turns each row into a
 * PlayerDetail. Both callbacks write into the same List field and send that list as the
 * notification body. Whichever reply arrives last therefore replaces the other's result, while a
 * listener keeping an earlier body still holds the older list object.
 */
using System.Collections;
using System.Collections.Generic;
using PureMVC.Patterns;
using AMF;

namespace HotFix_Common
{
    public class LadderProxy : Proxy
    {
        /// <summary>
        /// 天梯
        /// </summary>
        public const string LADDER_GET_SUCCESS = "LADDER_GET_SUCCESS";
        /// <summary>
        /// 挑战副本
        /// </summary>
        public const string ADVENTURE_GET_SUCCESS = "ADVENTURE_GET_SUCCESS";

        public const string NAME = "LadderProxy";

        /// <summary>
        /// Shared by both rankings; each reply creates a new list instead of modifying the old one.
        /// </summary>
        public List<PlayerDetail> List;

        public LadderProxy()
            : base(NAME)
        {
        }

        /// <summary>   
        /// 请求竞技场列表
        /// </summary>
        public void getLadder(int page)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("page", page);
            p.Add(data);
            // page is passed through unchanged, so the server decides what the page numbers mean.
            RemoteClient.Instance.doCall("ladder.getArenaLadder", p, getLadderCallBack);
        }

        private void getLadderCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            List = new List<PlayerDetail>();
            // If "list" is missing or not enumerable, an empty List is still sent with
            // LADDER_GET_SUCCESS.
            IEnumerable list = obj["list"] as IEnumerable;
            if (list != null)
            {
                foreach (AMFObject col in list)
                {
                    // Every field except char_name goes through int.Parse, so a non-numeric value
                    // throws FormatException and stops the loop with List partly filled. Arena
                    // rows pass 0 and 1 as the last two arguments, where adventure rows read
                    // "max_level" and "type".
                    PlayerDetail player = new PlayerDetail(
                        int.Parse(col["guid"].ToString()),
                        col["char_name"].ToString(),
                        int.Parse(col["level"].ToString()),
                        int.Parse(col["arena_stars"].ToString()),
                        int.Parse(col["arena_ladder"].ToString()),
                        int.Parse(col["frame"].ToString()),
                        int.Parse(col["head"].ToString()),
                        0,
                        int.Parse(col["ranking"].ToString()),
                        int.Parse(col["idx"].ToString()),
                        int.Parse(col["bVip"].ToString()),
                        0,
                        1);

                    List.Add(player);
                }

            }
            SendNotification(LADDER_GET_SUCCESS, List);
        }

        ///////////////////闯关
        public void getAdventure(int page)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("page", page);
            p.Add(data);
            RemoteClient.Instance.doCall("ladder.getAdventureLadder", p, getAdventureCallBack);
        }

        private void getAdventureCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            List = new List<PlayerDetail>();
            IEnumerable list = obj["list"] as IEnumerable;
            if (list != null)
            {
                foreach (AMFObject col in list)
                {
                    // Same row format as the arena ladder, plus "max_level" and "type", which must
                    // also be present and numeric.
                    PlayerDetail player = new PlayerDetail(
                        int.Parse(col["guid"].ToString()),
                        col["char_name"].ToString(),
                        int.Parse(col["level"].ToString()),
                        int.Parse(col["arena_stars"].ToString()),
                        int.Parse(col["arena_ladder"].ToString()),
                        int.Parse(col["frame"].ToString()),
                        int.Parse(col["head"].ToString()),
                        0,
                        int.Parse(col["ranking"].ToString()),
                        int.Parse(col["idx"].ToString()),
                        int.Parse(col["bVip"].ToString()),
                        int.Parse(col["max_level"].ToString()),
                        int.Parse(col["type"].ToString()));

                    List.Add(player);
                }

            }
            SendNotification(ADVENTURE_GET_SUCCESS, List);
        }
    }
}
