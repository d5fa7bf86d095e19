/*
 * Holds the player's QuestInfo and keeps it in step with the server for daily quests, novice
 * quests and the daily box. init and getInfo both call quest.getInfo and build a new QuestInfo
 * from the reply's info entry. init answers with PROXY_INIT_SUCCESS, and getInfo also records the
 * day stamp in Update_Stamp. The update and complete calls send a quest id, plus an amount where
 * needed, and their callbacks pass the returned string to the matching QuestInfo method before
 * sending their own success notification. Each callback other than those two, and updateNovice
 * itself, assumes info was already built by init or getInfo.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace HotFix_Common
{
	public class QuestProxy : Proxy
    {
        public const string QUEST_GET_INFO_SUCCESS         = "QUEST_GET_INFO_SUCCESS";
        public const string QUEST_UPDATE_DAILY_SUCCESS     = "QUEST_UPDATE_DAILY_SUCCESS";
        public const string QUEST_COMPLETE_DAILY_SUCCESS   = "QUEST_COMPLETE_DAILY_SUCCESS";
        public const string QUEST_DAILY_BOX_SUCCESS        = "QUEST_DAILY_BOX_SUCCESS";
        public const string QUEST_UPDATE_NOVICE_SUCCESS    = "QUEST_UPDATE_NOVICE_SUCCESS";
        public const string QUEST_COMPLETE_NOVICE_SUCCESS  = "QUEST_COMPLETE_NOVICE_SUCCESS";
        public new const string NAME   = "QuestProxy";

        /// <summary>
        /// Holds the start-of-day stamp from ConfigDataUtils, taken when getInfo last succeeded. It
        /// stays 0 until then, and init does not set it.
        /// </summary>
        public long Update_Stamp = 0;

        public QuestProxy() : base (NAME)
		{
		}

		public QuestInfo info { get; set; }

		public void init()
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			param.Add (info);
			RemoteClient.Instance.doCall ("quest.getInfo", param, this.initQuestCallBack);
		}
		private void initQuestCallBack(object data)
		{
			// Replaces info wholesale with a new QuestInfo built from the reply's info entry, so
			// any earlier QuestInfo object is dropped.
			AMFObject info = (AMFObject)(data as Hashtable)["info"];
			this.info = new QuestInfo(info);
			SendNotification("PROXY_INIT_SUCCESS", "QuestProxy_ init");
		}

        public void getInfo()
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            param.Add(info);
            RemoteClient.Instance.doCall("quest.getInfo", param, this.getInfoCallBack);
        }
        private void getInfoCallBack(object data)
        {
            AMFObject info = (AMFObject)(data as Hashtable)["info"];
            this.info = new QuestInfo(info);

            // Records the start-of-day stamp of the moment the quest data was refreshed.
            Update_Stamp = ConfigDataUtils.Instance().GetNowDay0Stamp();

            SendNotification(QUEST_GET_INFO_SUCCESS);
        }

        public void updateDaily(string id, int amount)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", id);
            info.Add("amount", amount);
            param.Add(info);
            RemoteClient.Instance.doCall("quest.update_daily", param, this.QuestUpdateDailyBack);
        }
        private void QuestUpdateDailyBack(object data)
        {
            // The daily quest state comes back as a string under daily_quest and is parsed by
            // QuestInfo.updateDaily. If the key is missing, ToString on the null entry throws
            // here.
            string daily_info = (data as Hashtable)["daily_quest"].ToString();
            info.updateDaily(daily_info);
            SendNotification(QUEST_UPDATE_DAILY_SUCCESS);
        }

        public void completeDaily(int id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", id);
            param.Add(info);
            RemoteClient.Instance.doCall("quest.complete_daily", param, this.QuestCompleteDailyBack);
        }
        private void QuestCompleteDailyBack(object data)
        {
            AMFObject amf_data = (AMFObject)data;
            // The local variable info shadows the property, so this.info is needed on the next
            // line to reach the QuestInfo.
            string info = amf_data["daily_complete"].ToString();
            this.info.updateComplete(info);
            // The whole reply goes out as the notification body, so listeners can read any other
            // fields the server returned.
            SendNotification(QUEST_COMPLETE_DAILY_SUCCESS, amf_data);
        }

        public void updateNovice(string id, int amount)
        {
            // No request is sent once QuestInfo reports the novice quests ended, and in that case
            // no QUEST_UPDATE_NOVICE_SUCCESS follows.
            if(info.NoviceQuestIsEnd() == false)
            {
                List<object> param = new List<object>();
                // Inside this block the local info shadows the property, while the check above
                // reads the property.
                AMFObject info = new AMFObject();
                info.Add("id", id);
                info.Add("amount", amount);
                param.Add(info);
                RemoteClient.Instance.doCall("quest.update_novice", param, this.QuestUpdateNoviceBack);
            }
        }
        private void QuestUpdateNoviceBack(object data)
        {
            string novice_info = (data as Hashtable)["novice_quest"].ToString();
            info.updateNovice(novice_info);
            SendNotification(QUEST_UPDATE_NOVICE_SUCCESS);
        }

        public void completeNovice(int id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", id);
            param.Add(info);
            RemoteClient.Instance.doCall("quest.complete_novice", param, this.QuestCompleteNoviceBack);
        }
        private void QuestCompleteNoviceBack(object data)
        {
            AMFObject amf_data = (AMFObject)data;
            string info = amf_data["novice_complete"].ToString();
            this.info.updateNoviceComplete(info);
            SendNotification(QUEST_COMPLETE_NOVICE_SUCCESS, amf_data);
        }

        public void boxGet(int id)
        {
            List<object> param = new List<object>();
            AMFObject info = new AMFObject();
            info.Add("id", id);
            param.Add(info);
            RemoteClient.Instance.doCall("quest.boxGet", param, this.QuestBoxGetBack);
        }
        private void QuestBoxGetBack(object data)
        {
            AMFObject amf_data = (AMFObject)data;
            if (amf_data.ContainsKey("daily_box"))
            {
                // Daily_box is replaced only when the reply carries it, and the success
                // notification is sent either way.
                info.Daily_box = amf_data["daily_box"].ToString();
            }
            SendNotification(QUEST_DAILY_BOX_SUCCESS);
        }
    }
}
