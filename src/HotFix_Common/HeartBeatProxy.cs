/*
 * Polls the server with "heartbeat.read" and turns the reply into UI signals. A room invitation
 * becomes an alert whose OK button runs AcceptInvite, and the mail and friend flags become tip
 * notifications. The last invitation is kept in a static field, so every HeartBeatProxy instance
 * and any code using the InviteInfo property share it. AcceptInvite reads that field, so it relies
 * on a checked invite having been stored first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AMF;
using PureMVC.Patterns;
using HotFix_View;
using UnityEngine.SceneManagement;

namespace HotFix_Common
{
    public class HeartBeatProxy : Proxy
    {
        /// <summary>
        /// 请求打开房间成功
        /// </summary>
        public const string HB_READ_SUCCESS = "HB_READ_SUCCESS";

        public const string NAME = "HeartBeatProxy";

        static InviteInfo m_inviteInfo;

        public static InviteInfo InviteInfo
        {
            get { return m_inviteInfo; }
            set { m_inviteInfo = value; }
        }

        /// <summary>
        /// Sent as "marqueeIdx" with every read; nothing in this class changes it, so every request
        /// carries 1.
        /// </summary>
        int m_nMarqueeIndex = 1;

        public HeartBeatProxy()
            : base(NAME)
        {
        }

        public void read()
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("marqueeIdx", m_nMarqueeIndex);

            p.Add(data);
            RemoteClient.Instance.doCall("heartbeat.read", p, HBReadCallBack);
        }

        private void HBReadCallBack(object data)
        {
            AMFObject obj = (AMFObject)data;
            if (obj != null)
            {
                // Walks every key of the reply; keys other than "invites", "mails" and "friends"
                // are ignored.
                foreach (DictionaryEntry d in obj)
                {
                    if (d.Key.Equals("invites"))
                    {
                        // A value of null or boolean false counts as nothing new for this key.
                        if (d.Value != null && !d.Value.Equals(false))
                        {
                            m_inviteInfo = new InviteInfo(d.Value as AMFObject);
                            // A failed Check clears the stored invite and shows a cancel-only
                            // alert with no callback, so AcceptInvite is never offered for it.
                            if (m_inviteInfo.Check())
                            {
                                AlertRequest.Instance.show(AlertRequest.ButtonType.OK, AcceptInvite, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "BattleRoomInvitation"));
                            }
                            else
                            {
                                m_inviteInfo = null;
                                AlertRequest.Instance.show(AlertRequest.ButtonType.Cancel, null, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "DifferentVersions"));
                            }
                        }
                    }
                    else if (d.Key.Equals("mails"))
                    {
                        if (d.Value != null && !d.Value.Equals(false))
                        {
                            // The mail flag is stored through XMLManage as "1" before the
                            // notification is sent.
                            XMLManage.Instance.Change("TIPS_MAIL", "1");
                            SendNotification("TIPS_EVENT_MAIL");
                        }
                    }
                    else if (d.Key.Equals("friends"))
                    {
                        if (d.Value != null && !d.Value.Equals(false))
                        {

                            SendNotification("TIPS_EVENT_FRIEND");
                        }
                    }
                }
            }
            // Sent on every reply, even a null one or one with no flags set.
            SendNotification(HB_READ_SUCCESS);
        }

        public void AcceptInvite()
        {
            // The room type is set as static state on RoomMediator before the scene load starts.
            RoomMediator.RoomType = m_inviteInfo.roomType;
            SimpleLoader.LoadSceneAsync("RoomScene");
        }
    }
}
