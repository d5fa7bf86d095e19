/*
 * Redeems a gift code. getCDK wraps the code in a one-entry AMF argument list and calls
 * "cdk.getCDK". CdkGetComplete then sends the whole response object, unchanged, as the body of
 * CDK_GET_SUCCESS, so reading the result is left to whoever listens for it.
 */
using AMF;
using PureMVC.Patterns;
using System.Collections.Generic;

namespace HotFix_Common
{
    public class CdkProxy : Proxy
    {
        public const string CDK_GET_SUCCESS = "CDK_GET_SUCCESS";
        public const string NAME = "CdkProxy";

        public CdkProxy()
            : base(NAME)
        {
        }

        /// <summary>   
        /// 领取CDK
        /// </summary>
        public void getCDK(string cdkey)
        {
            List<object> p = new List<object>();
            AMFObject data = new AMFObject();
            data.Add("cdkey", cdkey);
            p.Add(data);
            RemoteClient.Instance.doCall("cdk.getCDK", p, CdkGetComplete);
        }

        private void CdkGetComplete(object data)
        {
            AMFObject obj = (AMFObject)data;

            SendNotification(CDK_GET_SUCCESS, obj);
        }
    }
}
