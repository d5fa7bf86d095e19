/*
 * Fetches arena fight logs from the server and keeps the latest batch in Log_list for views to
 * read. Each public request method sends an empty or id-carrying AMF object through RemoteClient
 * and names a private callback that reads the reply and broadcasts a matching LOG_* notification.
 * Readers should look at Log_list only after LOG_GET_BATTLE_SUCCESS or
 * LOG_GET_BATTLE_SHOW_SUCCESS, since those two callbacks replace it.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace HotFix_Common
{
	public class LogProxy : Proxy
	{	
		public const string LOG_GET_BATTLE_SUCCESS      = "LOG_GET_BATTLE_SUCCESS";
		public const string LOG_GET_BATTLE_SHOW_SUCCESS = "LOG_GET_BATTLE_SHOW_SUCCESS";
		public const string LOG_GET_BATTLE_RESULT_SUCCESS = "LOG_GET_BATTLE_RESULT_SUCCESS";
		public const string LOG_SAVE_SUCCESS            = "LOG_SAVE_SUCCESS";

        public new const string NAME = "LogProxy";

		/// <summary>
		/// Starts as an empty list so it is not null before the first reply. Each list callback
		/// replaces it with a new list rather than appending.
		/// </summary>
		public List<LogDetail> Log_list = new List<LogDetail> ();

		public LogProxy() : base (NAME)
		{
        }

		//---------------------- T_Battle_log ----------------------
		public void getBallteLog()
		{
			List<object> param = new List<object> ();
			AMFObject amf_client_info = new AMFObject();
			param.Add (amf_client_info);
			RemoteClient.Instance.doCall ("arena.fightLog", param, this.getArenaLogCallback);
		}

		private void getArenaLogCallback(object data)
		{
			System.Collections.IEnumerable list = (((AMFObject)data)["list"]) as System.Collections.IEnumerable;
			// If the reply has no enumerable list, the previous Log_list is kept, whereas
			// getLogShowCallback clears it first. The success notification is sent in both cases.
			if (list != null) 
			{
				Log_list = new List<LogDetail>();
				foreach (AMFObject itemOjb in list) {
					LogDetail temp = new LogDetail (itemOjb);
					Log_list.Add (temp);
				}
			}
			SendNotification (LOG_GET_BATTLE_SUCCESS);
		}

		// 清单
		public void getLogShow()
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			param.Add (info);
			RemoteClient.Instance.doCall ("arena.fightLogShow", param, this.getLogShowCallback);
		}

		private void getLogShowCallback(object data)
		{
			Log_list = new List<LogDetail>();
			System.Collections.IEnumerable list = (((AMFObject)data)["list"]) as System.Collections.IEnumerable;
			if (list != null) 
			{
				foreach (AMFObject itemOjb in list) {
					LogDetail temp = new LogDetail (itemOjb);
					Log_list.Add (temp);
				}
			}
			SendNotification (LOG_GET_BATTLE_SHOW_SUCCESS);
		}

		public void fightLogResult(long id)
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			info.Add ("id", id.ToString()); 
			param.Add (info);
			RemoteClient.Instance.doCall ("arena.fightLogResult", param, this.getLogResultCallback);
		}

		private void getLogResultCallback(object data)
		{
			// The reply is passed on as the notification body without parsing, and a reply that is
			// not an AMFObject gives a null body.
			AMFObject res = data as AMFObject;
			SendNotification (LOG_GET_BATTLE_RESULT_SUCCESS, res);
		}

		// 结束
		public void fightEnd(int guid, int d_guid, int win, long code, int raceId1, int raceId2, int score )
		{
		}

		private void getLogEndCallback(object data)
		{
			SendNotification (LOG_SAVE_SUCCESS);
		}
	}
}
