using System;
using System.Collections;
using System.Collections.Generic;
using AMF;
using Ucss;
using UnityEngine.UI;

namespace HotFix_Common
{
    /// <summary>
    /// The game server link: the login service (its URL the setting "login_url") and the realm's
    /// local service (at the realm's address), and the calls to them, each through a
    /// ServiceRequest.
    /// </summary>
    public class RemoteClient
    {
        public static readonly RemoteClient Instance = new RemoteClient();

        public const string services_login = "services_login";
        public const string services_local = "services_local";

        /// <summary>The local service's location, which each command's target starts with.</summary>
        public string Location = "";

        /// <summary>True while the link is down; the next answer that gets through clears it.</summary>
        public bool LinkError;

        /// <summary>True once the realm's local service is set up.</summary>
        public bool bLocalOk;

        int guid;

        public void initLoginService(Action callback)
        {
            UCSS.InitService(services_login, Settings.Get("login_url"));
            callback();
        }

        /// <summary>Sets up the realm's service at ip ("host:port" or a URL) under the location name.</summary>
        public void initLocalService(string ip, string name, Action callback)
        {
            UCSS.InitService(services_local, ip.Contains("://") ? ip : "http://" + ip + "/");
            Location = name;
            bLocalOk = true;
            callback();
        }

        /// <summary>The role's guid, sent with every later call to the local service.</summary>
        public void setGuid(int roleGuid)
        {
            guid = roleGuid;
        }

        public void doCall(string command, List<object> data, Action<object> callBack, string services = "", bool isShowGetItem = true, bool bAdvanced = false, Button btn = null)
        {
            new ServiceRequest(guid).doCall(command, data, callBack, services, isShowGetItem, bAdvanced, btn);
        }

        /// <summary>Logs each key and value of an answer.</summary>
        public static void DebugAmfObject(AMFObject obj)
        {
            if (obj == null)
            {
                UnityTools.Log("AMFObject: null");
                return;
            }
            foreach (DictionaryEntry item in obj)
            {
                UnityTools.Log(item.Key + " : " + item.Value);
            }
        }
    }
}
