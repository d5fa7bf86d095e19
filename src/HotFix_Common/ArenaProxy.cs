/*
 * Wraps the server's arena calls. Each public method builds a one-element argument list holding an
 * AMF object, which is empty or carries a single parameter, and passes it to
 * RemoteClient.Instance.doCall with a callback. Each callback either updates Data and sends a
 * notification, or sends the raw reply on. init and GetArenaInfo both call "arena.info" but handle
 * the reply differently: only init signals PROXY_INIT_SUCCESS and seeds LadderShowUtils. Data is
 * state shared across calls, and GetSumVipReward's callback needs it already set.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using AMF;
using Common.HotFix;

namespace HotFix_Common
{
    class ArenaProxy : Proxy
    {
        /// <summary>
        /// Hides Proxy.NAME and is passed to the base constructor, so this string is the name the
        /// facade retrieves this proxy by.
        /// </summary>
        public new const string NAME = "ArenaProxy";

        public const string GET_WIN_REWARDS_SUCCESS = "GET_WIN_REWARDS_SUCCESS";
        public const string GET_SUM_REWARDS_SUCCESS = "GET_SUM_REWARDS_SUCCESS";
        public const string ARENA_INFO_SUCCESS = "ARENA_INFO_SUCCESS";
        public const string ARENA_GET_SEASON_RECORD_SUCCESS = "ARENA_GET_SEASON_RECORD_SUCCESS";
        /// <summary>The troops' answer, which the arena screen takes its race buttons from.</summary>
        public const string GET_TROOP_OK = TroopProxy.GET_TROOP_OK;
        /// <summary>The saved setting holding the arena race chosen last (0 to 2).</summary>
        public const string SELECT_RACE_ARENA = "SELECT_RACE_ARENA";

        /// <summary>
        /// Assigned only by the two arena.info callbacks, so it is null until one of them has run.
        /// </summary>
        public ArenaDetail Data { get; set; }

        public ArenaProxy()
            : base(NAME)
        {
        }

        public void init()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            l.Add(o);
            RemoteClient.Instance.doCall("arena.info", l, InitAreneCallBack);
        }

        private void InitAreneCallBack(object data)
        {
            // The reply's "arena" entry must be an AMF object, since both casts throw on any other
            // type.
            var o = (AMFObject)((AMFObject)data)["arena"];

            Data = new ArenaDetail(o);

            // Sent before the ladder copy below, so observers handling this notification
            // synchronously still read the previous LadderShowUtils values.
            SendNotification("PROXY_INIT_SUCCESS", "ArenaProxy_ init");
            // Copies the current season's ladder and stars into the old_ fields of
            // LadderShowUtils.
            LadderShowUtils.Instance().old_arena_ladder = Data.NowSeason.ArenaLadder;
            LadderShowUtils.Instance().old_arena_stars = Data.NowSeason.ArenaStars;
        }

        public void GetArenaInfo()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            l.Add(o);
            RemoteClient.Instance.doCall("arena.info", l, ArenaInfoCallback, "", true, false);
        }

        private void ArenaInfoCallback(object data)
        {
            var o = (AMFObject)data;

            // Without an "arena" key Data keeps its previous value, but ARENA_INFO_SUCCESS is
            // still sent.
            if (o.ContainsKey("arena"))
            {
                // The "as" cast yields null when the entry is not an AMF object, and that null
                // goes to the ArenaDetail constructor.
                Data = new ArenaDetail(o["arena"] as AMFObject);
            }
            SendNotification(ARENA_INFO_SUCCESS);
        }

        public void GetWinRewards()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            l.Add(o);
            RemoteClient.Instance.doCall("arena.getWinReward", l, GetWinRewardsCallBack, "", false, false);
        }

        private void GetWinRewardsCallBack(object data)
        {
            var o = (AMFObject)data;
            SendNotification(GET_WIN_REWARDS_SUCCESS, data);
        }

        public void Get3v3WinRewards(int win)
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            // The count goes as a string, so win 3 is sent as "3".
            o.Add("win", win.ToString());
            l.Add(o);
            RemoteClient.Instance.doCall("arena.get3v3WinReward", l, Get3v3WinRewardsCallBack, "", false, false);
        }

        private void Get3v3WinRewardsCallBack(object data)
        {
        }

        public void GetSumVipReward()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            l.Add(o);
            RemoteClient.Instance.doCall("arena.getSumVipReward", l, GetSumVipRewardsCallBack);
        }

        private void GetSumVipRewardsCallBack(object data)
        {
            var o = (AMFObject)data;
            // Clears the stored sum reward text once the claim returns; Data must already be set
            // by init or GetArenaInfo.
            Data.SumVipReward = "";
            SendNotification(GET_SUM_REWARDS_SUCCESS, data);
        }

        public void GetSeasonRecordByGuid(int d_guid)
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            // Unlike win above, the id is sent as an int.
            o.Add("d_guid", d_guid);
            l.Add(o);
            RemoteClient.Instance.doCall("arena.getSeasonRecordByGuid", l, SeasonRecordCallback);
        }

        private void SeasonRecordCallback(object data)
        {
            var ao = (AMFObject)data;
            // The whole reply is forwarded for the listener to read.
            SendNotification(ARENA_GET_SEASON_RECORD_SUCCESS, ao);
        }
    }
}
