/*
 * Holds one role reward record parsed from an AMF object: id, sort, extra and data text, and a
 * stamp.
 */
using AMF;

namespace HotFix_Common
{
    public class RoleRewardDetail
    {
        public string Data { get; set; }
        public string Extra { get; set; }
        public int Id { get; set; }
        public long Stamp { get; set; }
        public int Sort { get; set; }

        public RoleRewardDetail()
        { }
        public RoleRewardDetail(AMFObject obj)
        {
            Id = int.Parse(obj["id"].ToString());
            Sort = int.Parse(obj["sort"].ToString());
            Extra = obj["extra"].ToString();
            Data = obj["data"].ToString();
            // The stamp is parsed as a long, so values beyond the int range are accepted.
            Stamp = long.Parse(obj["stamp"].ToString());
        }
    }
}
