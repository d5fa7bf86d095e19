/*
 * Holds the player's adventure map state: a string of per-index completion digits plus the list of
 * map nodes parsed from the server's sys_info array. GetCompletedByIdx reads one digit, and
 * GetTowerIsOpen and GetOpenLineSortByID combine it with each node's comma-separated Condition to
 * decide which nodes are open. SetAdSysList replaces the node list after construction, so later
 * lookups see only the new entries.
 */
using AMF;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    public class AdventureMapInfo
    {
        public int Hp { get; set; }
        /// <summary>
        /// One char per node index, read as a digit, where 1 marks that node as completed.
        /// </summary>
        public char[] Completed_idxs { get; set; }
        public int Troop_idx { get; set; }
        public int Max_level { get; set; }
        public int Win_all { get; set; }
        public List<AdventureSysDetail> AdSysList;
        public int ad_type = 1;
        public List<RankingDetail> rankingList;
        public JArray basicList;
        public AdventureMapInfo(int hp, string completed_idxs, int troop_idx, int max_level, int win_all, int type, AMFObject obj)
        {
            Troop_idx = troop_idx;
            Hp = hp;
            Win_all = win_all;
            Completed_idxs = completed_idxs.ToCharArray();
            Max_level = max_level;
            AdSysList = new List<AdventureSysDetail>();

            // Each entry is cast to AMFObject; a sys_info value that is not enumerable leaves the
            // list empty.
            IEnumerable ie = obj["sys_info"] as IEnumerable;
            if (ie != null)
            {
                foreach (object entry in ie)
                {
                    AdventureSysDetail temp = new AdventureSysDetail((AMFObject)entry);
                    AdSysList.Add(temp);
                }
            }
            ad_type = type;
            
        }

        public void SetAdSysList(object obj)
        {
            AdSysList = new List<AdventureSysDetail>();
            IEnumerable ie = obj as IEnumerable;
            if (ie != null)
            {
                foreach (object entry in ie)
                {
                    AdventureSysDetail temp = new AdventureSysDetail((AMFObject)entry);
                    AdSysList.Add(temp);
                }
            }
        }

        /// <summary>
        /// Any index past the end of the string returns 0, so an absent entry counts as not
        /// completed. A negative index throws, and a non-digit char makes int.Parse throw.
        /// </summary>
        public int GetCompletedByIdx(int idx)
        {
            if (idx < Completed_idxs.Length)
            {
                return int.Parse(Completed_idxs[idx].ToString());
            }
            else
            {
                return 0;
            }
        }
        public List<AdventureSysDetail> GetSysDetailsByLevel(int level)
        {
            List<AdventureSysDetail> list = new List<AdventureSysDetail>();
            for (int i = 0; i < AdSysList.Count; i++)
            {
                AdventureSysDetail e = AdSysList[i];
                if (e != null && e.Level == level)
                {
                    list.Add(e);
                }
            }
            return list;
        }
        public AdventureSysDetail GetSysDetailsById(int id)
        {
            for (int i = 0; i < AdSysList.Count; i++)
            {
                AdventureSysDetail e = AdSysList[i];
                if (e != null && e.Id == id)
                {
                    return e;
                }
            }
            return null;
        }
        /// <summary>
        /// Condition lists 1-based node numbers. The tower opens when any one of them is completed,
        /// and a lone 0 means it needs nothing. Example: Condition "3,5" with Completed_idxs
        /// "00001" checks indexes 2 and 4, finds '1' at index 4 and returns true. An unknown id
        /// returns false, and an empty Condition makes int.Parse throw.
        /// </summary>
        public bool GetTowerIsOpen(int id)
        {
            AdventureSysDetail detail = GetSysDetailsById(id);
            if (detail != null)
            {
                if (detail.Condition.Length > 1)
                {
                    string[] conds = detail.Condition.Split(',');
                    foreach (string cond in conds)
                    {
                        int condIdx = int.Parse(cond);
                        if (GetCompletedByIdx(condIdx - 1) == 1)
                            return true;
                    }
                }
                else
                {
                    int condIdx = int.Parse(detail.Condition);
                    if (condIdx == 0)
                        return true;
                    if (GetCompletedByIdx(condIdx - 1) == 1)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks the level's nodes in list order and counts those whose Condition names id. It
        /// returns that 1-based count at the first counted node that is completed, or 0 if none is.
        /// Example: nodes 4, 6 and 7 all require id 2 and only node 6 is completed, so the result
        /// is 2.
        /// </summary>
        public int GetOpenLineSortByID(int id,int level)
        {
            int count = 0;
            List<AdventureSysDetail> list = GetSysDetailsByLevel(level);
            for (int i = 0; i < list.Count; i++)
            {
                AdventureSysDetail detail = list[i];
                if (detail != null)
                {
                    string[] cond = detail.Condition.Split(',');
                    foreach (string a in cond)
                    {
                        int d = int.Parse(a);
                        if (d==id)
                        {
                            count++;
                            if (GetCompletedByIdx(detail.Id - 1) == 1)
                                return count;
                        }
                    }
                }
            }
            return 0;
        }
    }
}
