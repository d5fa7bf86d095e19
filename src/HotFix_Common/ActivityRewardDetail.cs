/*
 * Holds one activity reward row copied field by field from a JSON object.
 */
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class ActivityRewardDetail
    {
        public int Id { get; set; }
        public string Desc { get; set; }
        public int Sort { get; set; }
        public string Reward { get; set; }
        public string Req { get; set; }

        public string Data { get; set; }
        /// <summary>
        /// Value&lt;T&gt; gives the type's default for a missing key. An absent id or sort becomes
        /// 0, and an absent string field becomes null rather than throwing.
        /// </summary>
        public ActivityRewardDetail(JObject obj) 
        {
            Id = obj.Value<int>("id");
            Desc = obj.Value<string>("desc");
            Sort = obj.Value<int>("sort");
            Reward = obj.Value<string>("reward");
            Req = obj.Value<string>("req");
            Data = obj.Value<string>("data");
        }
    }
}
