/*
 * Fetches the server config once at startup and stores the raw reply in ConfigDataUtils. It then
 * makes sure the LadderShowUtils singleton exists and signals PROXY_INIT_SUCCESS.
 */
using PureMVC.Patterns;
using System.Collections.Generic;
using AMF;
using Common.HotFix;

namespace HotFix_Common
{
    public class ConfigProxy : Proxy
    {
        public new const string NAME = "ConfigProxy";

        public ConfigProxy() : base(NAME)
        {
        }

        public void init()
        {
            List<object> l = new List<object>();
            AMFObject o = new AMFObject();
            l.Add(o);
            RemoteClient.Instance.doCall("config.get", l, initCallBack);
        }

        private void initCallBack(object data)
        {
            ConfigDataUtils.Instance().setData(data);
            // The result is discarded; the call creates the singleton if needed, after setData has
            // stored the config.
            LadderShowUtils.Instance();
            SendNotification("PROXY_INIT_SUCCESS", "ConfigProxy_ init");
        }
    }
}
