/*
 * Sends INIT_PROXY_SUCCESS immediately when getInit is called, with no remote call, unlike the
 * other proxies that wait for a server reply.
 */
using PureMVC.Patterns;
using AMF;

namespace HotFix_Common
{
    public class InitProxy : Proxy
    {
        public const string INIT_PROXY_SUCCESS = "INIT_PROXY_SUCCESS";
        public const string NAME = "InitProxy";

        public InitProxy()
            : base(NAME)
        {
        }

        public void getInit()
        {
            SendNotification(INIT_PROXY_SUCCESS);
        }
    }
}
