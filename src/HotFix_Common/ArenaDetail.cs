/*
 * Parses a player's arena record from one AMF object. Career totals and bests go into ArenaDetail,
 * and SeasonDetail reads the current season from the same object and the previous season from the
 * nested lastArena object. Keys read behind ContainsKey checks are optional and end up 0 when
 * absent; every other key must be present, and parsed ones must hold integer text.
 */
using AMF;

namespace HotFix_Common
{
    public class ArenaDetail
    {
        public int AllTimes;
        public int AllWin;
        public int LoseStreak;
        public SeasonDetail NowSeason;
        public SeasonDetail LastSeason;
        public string SumVipReward { get; set; }
        public string SumReward { get; set; }
        public int BestLadder { get; set; }
        public int BestStars { get; set; }
        public int BestRanking { get; set; }

        public ArenaDetail(AMFObject obj)
        {
            BestLadder = int.Parse(obj["best_ladder"].ToString());
            BestStars = int.Parse(obj["best_stars"].ToString());
            AllTimes = int.Parse(obj["all_times"].ToString());
            AllWin = int.Parse(obj["all_win"].ToString());
            SumReward = obj["sum_reward"].ToString();
            SumVipReward = obj["sum_vip_reward"].ToString();
            // Without lose_streak the field keeps its default of 0, the same value the explicit
            // fallback gives best_ranking.
            if (obj.ContainsKey("lose_streak"))
            {
                LoseStreak = int.Parse(obj["lose_streak"].ToString());
            }

            if (obj.ContainsKey("best_ranking"))
            {
                BestRanking = int.Parse(obj["best_ranking"].ToString());
            }
            else
            {
                BestRanking = 0;
            }

            // The current season shares the top-level object, so keys such as arena_ladder and
            // times sit beside the career totals.
            NowSeason = new SeasonDetail(obj);
            // lastArena must be a nested AMFObject; otherwise the cast yields null and the
            // SeasonDetail constructor fails on its first lookup.
            LastSeason = new SeasonDetail(obj["lastArena"] as AMFObject);

        }
    }

    public class SeasonDetail
    {
        public int ArenaLadder { get; set; }
        public int ArenaStars { get; set; }
        public int Win { get; set; }
        public int WinStreak { get; set; }
        public int Times { get; set; }
        public int Ranking { get; set; }
        public int Ad_idx { get;set;}

        /// <summary>
        /// win_streak, ad_idx and ranking fall back to 0 when absent, while arena_ladder,
        /// arena_stars, win and times are required.
        /// </summary>
        public SeasonDetail(AMFObject obj)
        {
            ArenaLadder = int.Parse(obj["arena_ladder"].ToString());
            ArenaStars = int.Parse(obj["arena_stars"].ToString());
            Win = int.Parse(obj["win"].ToString());

            if (obj.ContainsKey("win_streak"))
            {
                WinStreak = int.Parse(obj["win_streak"].ToString());
            }
            else
            {
                WinStreak = 0;
            }
            if (obj.ContainsKey("ad_idx"))
            {
                Ad_idx = int.Parse(obj["ad_idx"].ToString());
            }
            else
            {
                Ad_idx = 0;
            }
            Times = int.Parse(obj["times"].ToString());

            if (obj.ContainsKey("ranking"))
                Ranking = int.Parse(obj["ranking"].ToString());
            else
                Ranking = 0;
        }
    }
}
