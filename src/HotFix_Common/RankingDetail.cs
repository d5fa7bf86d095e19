/*
 * Pairs a player with a description string for one ranking list entry.
 */
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class RankingDetail
    {
        public PlayerDetail player { get; set; }
        public string Desc="";
        public RankingDetail(PlayerDetail p, string desc)
        {
            player = p;
            Desc = desc;
        }
    }
}
