/*
 * Keeps the player's race levels in RaceInfo. init calls race.getInfo, and its callback first
 * loads the boss level requirement JSON asynchronously. It then rebuilds info.List from the
 * reply's race_id and level pairs and sends PROXY_INIT_SUCCESS, so that notification comes only
 * after both the file and the reply are in. level_up sends a race id and applies the returned
 * level, while getInfo makes no server call and only rebroadcasts RACE_INFO_SUCCESS for the data
 * already held.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class RaceProxy : Proxy
    {
        public const string RACE_INFO_SUCCESS = "RACE_INFO_SUCCESS";
        public const string RACE_LEVEL_UP_SUCCESS = "RACE_LEVEL_UP_SUCCESS";

        public new const string NAME = "RaceProxy";

        public RaceProxy() : base (NAME)
        {
            // info is created here so it is not null before init's reply arrives. Its List is
            // filled only in initRaceCallBack.
            info = new RaceInfo();
        }

        //---------------------- RACE ----------------------
        public RaceInfo info { get; set; }

        public void init()
        {
            List<object> param = new List<object>();
            AMFObject amf_client_info = new AMFObject();
            param.Add(amf_client_info);
            RemoteClient.Instance.doCall("race.getInfo", param, this.initRaceCallBack);
        }

        private void initRaceCallBack(object data)
        {
            SimpleLoader.LoadTextAsync("Json/basic_boss_level_req.json", (dataJson) =>
            {
                info.BossLevelReqData = JArray.Parse(dataJson);

                info.List = new List<RaceDetail>();
                System.Collections.IEnumerable list = (((AMFObject)data)["list"]) as System.Collections.IEnumerable;
                if (list != null)
                {
                    foreach (AMFObject itemOjb in list)
                    {
                        // Both values are parsed from their string forms, so a non-numeric race_id
                        // or level throws and the init notification is never sent.
                        RaceDetail temp = new RaceDetail(int.Parse(itemOjb["race_id"].ToString()),
                            int.Parse(itemOjb["level"].ToString()));
                        info.List.Add(temp);
                    }
                }

                SendNotification("PROXY_INIT_SUCCESS", "Race_ init");
            });
        }

        public void level_up(int race_id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("race_id", race_id);
            param.Add(info);
            RemoteClient.Instance.doCall("race.level_up", param, this.RaceLevelUpCallBack);
        }

        private void RaceLevelUpCallBack(object data)
        {
            AMFObject adata = data as AMFObject;
            if (adata.ContainsKey("level"))
            {
                info.UpdateLevel(int.Parse(adata["level"].ToString()));
            }
            SendNotification(RACE_LEVEL_UP_SUCCESS);
        }

        public void getInfo()
        {
            SendNotification(RACE_INFO_SUCCESS);
        }
    }

}
