/*
 * Holds one novice quest, read by position from a config row array plus a progress number and
 * completion flag passed in by the caller. Its text comes from the novice quest description table
 * by Id.
 */
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class NoviceQuestDetail
    {
        public int Id { get; set; }
        public int Number { get; set; }
        public int Require { get; set; }
        public int Sort;
        public string GetDesc()
        {
            return Desc;
        }
        public string Desc
        {
            get
            {
                return LocaleManager.GetStringById(LocaleManager.QUEST_NOVICE_DESC, null, Id.ToString());
            }
        }
        public string Icon { get; set; }
        public string Window { get; set; }
        public string Reward { get; set; }
        public int Catalog { get; set; }
        public int Complete { get; set; }
        public int W_Style { get; set; }
        public NoviceQuestDetail()
        { }

        /// <summary>
        /// The row must have at least nine elements. Positions 0 id, 1 icon, 3 catalog, 4 require,
        /// 5 reward, 7 style and 8 window are read, positions 2 and 6 are skipped, and Sort stays
        /// 0.
        /// </summary>
        public NoviceQuestDetail(JArray data, int number, int complete)
        {

            Id = int.Parse(data[0].ToString());
            Number = number;
            Require = int.Parse(data[4].ToString());
            Icon = data[1].ToString();
            Window = data[8].ToString();
            Reward = data[5].ToString();
            Catalog = int.Parse(data[3].ToString());
            Complete = complete;
            W_Style = int.Parse(data[7].ToString());
        }
    }
}
