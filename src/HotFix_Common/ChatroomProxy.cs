/*
 * Holds chat messages in five per-channel lists and pulls new ones from the server with a cursor.
 * read sends the cursor index_ and channel_. readBack moves index_ to the value the server returns
 * and appends each message to the list for its channel. say posts with sender details taken from
 * RoleProxy, then writeBack calls read again. Private chat reads a conversation by d_guid and
 * forwards it without storing it. A private write re-reads that conversation when the reply echoes
 * d_guid.
 */
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using AMF;
using Common.HotFix;

namespace HotFix_Common
{
    public class ChatroomProxy : Proxy
    {
        public new const string NAME = "ChatroomProxy";

        public const string CHATROOM_SAY_SUCCESS = "CHATROOM_SAY_SUCCESS";
        public const string CHATROOM_READ_SUCCESS = "CHATROOM_READ_SUCCESS";
        public const string PRIVATECHAT_READ_SUCCESS = "PRIVATECHAT_READ_SUCCESS";

        /// <summary>
        /// The read cursor starts at 1 and is replaced by the server's "index" on each readBack.
        /// </summary>
        public int index_ = 1;
        /// <summary>
        /// Only read sends this field.
        /// </summary>
        public int channel_ = 1;

        /// <summary>
        /// The outer index is a message's channel number, and the constructor creates five lists,
        /// so channels 0 to 4 index into it while a larger number throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<List<ChatroomDetail>> list = new List<List<ChatroomDetail>>();

        public ChatroomProxy()
           : base(NAME)
        {
            for (int i = 0; i < 5; i++)
            {
                list.Add(new List<ChatroomDetail>());
            }
        }

        public void read()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("index", index_);
            o.Add("channel", channel_);
            o.Add("guild", 0);
            l.Add(o);
            RemoteClient.Instance.doCall("chatroom.read", l, readBack);
        }

        private void readBack(object data)
        {
            var o = (AMFObject)data;
            var messages = o["retval"] as IEnumerable;
            // Set before the messages are parsed, so the next read continues from here; if a
            // request sends 1 and the server returns 7, the next read sends 7.
            index_ = int.Parse(o["index"].ToString());
            if (messages != null)
            {
                foreach (AMFObject a in messages)
                {
                    int channel = int.Parse(a["channel"].ToString());
                    if (list[channel] == null)
                    {
                        list[channel] = new List<ChatroomDetail>();
                    }
                    ChatroomDetail item = new ChatroomDetail(
                          int.Parse(a["head"].ToString())
                        , int.Parse(a["frame"].ToString())
                        , int.Parse(a["guid"].ToString())
                        , a["content"].ToString()
                        , a["name"].ToString()
                        , int.Parse(a["channel"].ToString()));
                    // Messages are only appended and never cleared, so each list grows with every
                    // read.
                    list[channel].Add(item);
                }
            }
            SendNotification(CHATROOM_READ_SUCCESS);
        }

        /// <summary>
        /// The parameter shadows the field, so posting to a channel does not change which channel_
        /// later reads send.
        /// </summary>
        public void say(int channel_, string text)
        {
            // RoleProxy must be registered with its Data loaded, since name, head, frame and level
            // are read from it.
            RoleProxy roleProxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("content", text);
            o.Add("channel", channel_);
            o.Add("name", roleProxy.Data.info.Name);
            o.Add("guild", 0);
            o.Add("head", roleProxy.Data.info.Head);
            o.Add("frame", roleProxy.Data.info.Frame);
            o.Add("level", roleProxy.Data.Level);
            l.Add(o);
            RemoteClient.Instance.doCall("chatroom.write", l, writeBack);
        }

        private void writeBack(object data)
        {
            // Re-reads from the current cursor, so new messages, the sender's own included, arrive
            // through CHATROOM_READ_SUCCESS.
            read();
        }

        public void readPrivate(int d_guid)
        {
            RoleProxy roleProxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("d_guid", d_guid);
            l.Add(o);
            RemoteClient.Instance.doCall("chatroom.readPrivate", l, redPrivateBack);
        }

        private void redPrivateBack(object data)
        {
            var o = (AMFObject)data;
            // This local shadows the field list; private messages are not stored in the proxy.
            var list = o["list"] as IEnumerable;
            List<AMFObject> li = new List<AMFObject>();
            if (list != null)
            {
                foreach (AMFObject a in list)
                {
                    // Copied into a typed list; each element is cast to AMFObject by the foreach.
                    li.Add(a);
                }
            }
            SendNotification(PRIVATECHAT_READ_SUCCESS, li);
        }

        public void writePrivate(int d_guid, string text)
        {
            RoleProxy roleProxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            o.Add("d_guid", d_guid);
            o.Add("content", text);
            l.Add(o);
            RemoteClient.Instance.doCall("chatroom.writePrivate", l, writePrivateBack);
        }

        private void writePrivateBack(object data)
        {
            var o = (AMFObject)data;
            // The conversation is re-read only when the reply echoes d_guid; otherwise nothing is
            // sent.
            if (o.ContainsKey("d_guid"))
            {
                int d_guid = int.Parse(o["d_guid"].ToString());
                readPrivate(d_guid);
            }
        }
    }
}
