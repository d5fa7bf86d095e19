/*
 * Parses one adventure map node from an AMF object. Each numeric field goes through ToString and
 * int.Parse, so every key must be present with integer text. Lien takes the line entry, and
 * Condition takes the comma-separated prerequisite list that AdventureMapInfo reads.
 */
using AMF;
using UnityEngine;

namespace HotFix_Common
{
    public class AdventureSysDetail
    {
        public int Id { get; set; }
        public int Level { get; set; }
        public int Sort { get; set; }
        public int MapId { get; set; }
        public string Condition="";
        public string Lien = "";
        public AdventureSysDetail(AMFObject obj)
        {
            Id = int.Parse(obj["id"].ToString());
            Level = int.Parse(obj["level"].ToString());
            Sort = int.Parse(obj["sort"].ToString());
            MapId = int.Parse(obj["map_id"].ToString());
            Lien = obj["line"].ToString();
            Condition = obj["condition"].ToString();
        }
    }
}
