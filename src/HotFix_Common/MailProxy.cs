/*
 * Tracks the player's mail. init asks the server only for an unread count and turns it into the
 * TIPS_MAIL flag, getList loads the full mail list into list_, and getReward claims one mail's
 * reward and marks it locally. The reward callback walks list_, so getList must have completed
 * before getReward is called. When no cached mail still has @get of 0, TIPS_MAIL is cleared and
 * TIPS_EVENT_MAIL is sent.
 */
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using PureMVC.Interfaces;

namespace HotFix_Common
{
    public class MailProxy : Proxy
	{
		public const string MAIL_GET_LIST_SUCCESS = "MAIL_GET_LIST_SUCCESS";
		public const string MAIL_GET_REWARD_SUCCESS = "MAIL_GET_REWARD_SUCCESS";

        public new const string NAME = "MailProxy";

		public MailProxy() : base (NAME)
        {
        }
		public List<MailDetail> list_{ get; set;}

		public void init()
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			param.Add (info);
			RemoteClient.Instance.doCall ("mail.Init", param, this.MailCallBack);
		}

		void MailCallBack(object data)
		{
            AMFObject adata = data as AMFObject;
            if (adata.ContainsKey("unread"))
            {
                // An unread count above zero sets TIPS_MAIL to "1", and zero or less sets it to an
                // empty string. If the key is missing, the flag is left as it was.
                if (int.Parse(adata["unread"].ToString()) > 0)
                {
                    XMLManage.Instance.Change("TIPS_MAIL", "1");
                }
                else
                {
                    XMLManage.Instance.Change("TIPS_MAIL", "");
                }
            }

            SendNotification("PROXY_INIT_SUCCESS", "Mail init");
        }

		public void getList()
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			param.Add (info);
			RemoteClient.Instance.doCall ("mail.getList", param, this.MailGetListCallBack);
		}

		void MailGetListCallBack(object data)
		{
            setList(data);

            SendNotification(MAIL_GET_LIST_SUCCESS);
        }

		void setList(object data)
		{
			// A fresh list is built each time, so it ends up empty rather than stale when the
			// reply has no list.
			list_ = new List<MailDetail>();
			System.Collections.IEnumerable arr = ((data as AMFObject)["list"]) as System.Collections.IEnumerable;
			if (arr != null) {
				foreach (AMFObject itemOjb in arr) {
					MailDetail temp = new MailDetail (itemOjb);
					list_.Add(temp);
				}
			}
		}

		public void getReward(int id)
		{
			List<object> param = new List<object> ();
			AMFObject info = new AMFObject();
			info.Add("id",id);
			param.Add (info);
			RemoteClient.Instance.doCall ("mail.getReward", param, this.GetRewardCallBack);
		}

		void GetRewardCallBack(object data)
		{
            AMFObject adata = data as AMFObject;
            if (adata.ContainsKey("id"))
            {
            int id = int.Parse(adata["id"].ToString());
                for (int i = 0; i < list_.Count; i++)
                {
                    MailDetail temp = list_[i];
                    if (temp.id == id)
                    {
                        // Only the first cached mail with the returned id is changed, and the loop
                        // stops there.
                        temp.@get = 1;
                        break;
                    }
                }
            }

			SendNotification(MAIL_GET_REWARD_SUCCESS, adata["id"]);

            // have becomes true if any cached mail still has @get equal to 0.
            // MAIL_GET_REWARD_SUCCESS has already gone out before this check.
            bool have = false;
            for (int i = 0; i < list_.Count; i++)
            {
                if(list_[i].@get  == 0)
                {
                    have = true;
                }
            }
            if(have == false)
            {
                XMLManage.Instance.Change("TIPS_MAIL", "");                
                SendNotification("TIPS_EVENT_MAIL");
            }
            
        }
    }
}
