/*
 * Wraps one AMF object for an activity and reads its fields on demand by key.
 */
using UnityEngine;
using AMF;

namespace HotFix_Common
{
    public class ActivityDetail
    {
        public int typeId;
        AMFObject Obj;

        public ActivityDetail(AMFObject obj)
        {
            Obj = obj;

        }

        /// <summary>
        /// Returns null when the key is absent, so a caller cannot tell a missing key from a stored
        /// null.
        /// </summary>
        public object GetVal(string key)
        {
            if (Obj.ContainsKey(key))
            {
                return Obj[key];
            }
            return null;
        }

    }
}
