/*
 * Tracks daily and novice quests for the role by merging server progress strings with quest tables
 * loaded from JSON. The constructor captures the server strings and fills List and List_Novice
 * when the async loads finish. After that, the query methods filter by weekday and role level, and
 * the update methods rewrite progress in place. Every per-quest lookup uses a quest id minus one
 * as the position in the server string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;
using PureMVC.Patterns;

namespace HotFix_Common
{
    public class QuestInfo
    {
        public List<QuestDetail> List { set; get; }
        public List<NoviceQuestDetail> List_Novice { set; get; }

        /**       领取日常宝箱       **/
        public string Daily_box { set; get; }    //6个宝箱  // 第一个数字 领取为1  未领取为0

        /**  充值 **/
        public string Daily_charge { set; get; }

        public QuestInfo() { }

        public QuestInfo(AMF.AMFObject infoObjac)
        {
            // daily_complete holds one digit per quest, and daily_quest holds space-separated
            // counts. Both are read in the callbacks below by position id - 1.
            Daily_charge = infoObjac["daily_charge"].ToString();
            Daily_box = infoObjac["daily_box"].ToString();
            char[] strCharArr = infoObjac["daily_complete"].ToString().ToCharArray();
            string[] daily_list = infoObjac["daily_quest"].ToString().Split(' ');

            List = new List<QuestDetail>();

            // The arrays above are captured by the lambda. List stays empty until the file has
            // loaded, so queries made before then see no quests.
            SimpleLoader.LoadTextAsync("Json/basic_quest_daily.json", dataJson =>
            {
                var jsonArray = JArray.Parse(dataJson);
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    var arr = jsonArray[i] as JArray;
                    int id = int.Parse(arr[0].ToString());
                    // For example, with daily_complete "0101" and id 2, the char '1' gives
                    // complete = 1. With daily_quest "3 0 5" and id 3, number = 5.
                    int complete = int.Parse(strCharArr[id - 1].ToString());
                    int number = int.Parse(daily_list[id - 1]);

                    var qd = new QuestDetail(arr, number, complete);
                    List.Add(qd);
                }
            });

            // novice
            List_Novice = new List<NoviceQuestDetail>();
            // Without "novice_complete" in the reply, List_Novice stays empty and no novice table
            // is loaded.
            if (infoObjac.ContainsKey("novice_complete"))
            {
                char[] novice_charArr = infoObjac["novice_complete"].ToString().ToCharArray();
                string[] novice_list = infoObjac["novice_quest"].ToString().Split(' ');

                SimpleLoader.LoadTextAsync("Json/basic_quest_novice.json", dataJson =>
                {
                    var jsonArray = JArray.Parse(dataJson);
                    for (int i = 0; i < jsonArray.Count; i++)
                    {
                        var arr = jsonArray[i] as JArray;
                        int id = int.Parse(arr[0].ToString());
                        int complete = int.Parse(novice_charArr[id - 1].ToString());
                        int number = int.Parse(novice_list[id - 1]);

                        var nqd = new NoviceQuestDetail(arr, number, complete);
                        List_Novice.Add(nqd);
                    }
                });
            }
        }

        // 日常任务
        public List<QuestDetail> GetList()
        {
            // DayOfWeek formatted with "d" gives 0 for Sunday through 6 for Saturday, so it can be
            // compared with the numbers in Week.
            int nowWeek = int.Parse(DateTime.Now.DayOfWeek.ToString("d"));
            List<QuestDetail> qdList = new List<QuestDetail>();
            RoleProxy rp = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
            for (int i = 0; i < List.Count; i++)
            {
                QuestDetail qd = List[i];
                if (qd != null)
                {
                    string[] weeks = qd.Week.Split(',');
                    foreach (var w in weeks)
                    {
                        int week = int.Parse(w);
                        // Quests above the role's level are skipped on every weekday.
                        if (qd.Level <= rp.Data.info.Level)
                        {
                            // A week value of 7 matches any day. For example, Week "1,3" matches
                            // only on Monday and Wednesday.
                            if (week == 7 || week == nowWeek)
                            {
                                qdList.Add(qd);
                                // The break stops a quest from being added twice when several of
                                // its week values match.
                                break;
                            }
                        }
                    }
                }
            }
            return qdList;
        }

        // 新手任务
        public List<NoviceQuestDetail> GetNoviceList()
        {
            // Sort ranks each quest: 0 means ready to claim, 1 means in progress and 2 means
            // already claimed. The list is updated and returned as the same instance, not sorted
            // here.
            for (int i = 0; i < List_Novice.Count; i++)
            {
                NoviceQuestDetail qd = List_Novice[i];
                if (qd != null)
                {
                    if (qd.Complete == 1)       // 已领奖
                    {
                        qd.Sort = 2;
                    }
                    else if (qd.Number >= qd.Require)  // 可领奖
                    {
                        qd.Sort = 0;
                    }
                    else
                    {
                        qd.Sort = 1;
                    }
                }
            }
            return List_Novice;
        }

        // 检查日常任务是否全部完成
        public bool GetQuestComplete()
        {
            int nowWeek = int.Parse(DateTime.Now.DayOfWeek.ToString("d"));
            RoleProxy rp = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
            // Applies the same weekday and level filter as GetList. It returns false at the first
            // visible quest whose reward has not been collected, and true when none is found,
            // including when the list is empty.
            for (int i = 0; i < List.Count; i++)
            {
                QuestDetail qd = List[i];
                if (qd != null)
                {
                    string[] weeks = qd.Week.Split(',');
                    foreach (var w in weeks)
                    {
                        int week = int.Parse(w);
                        if (qd.Level <= rp.Data.info.Level)
                        {
                            if (week == 7 || week == nowWeek)
                            {
                                if(qd.Complete == 0)
                                {
                                    // Quest 7 only counts as unfinished while
                                    // rp.Data.Month_stamp() is above zero. Otherwise an
                                    // uncollected quest 7 is ignored.
                                    if (qd.Id == 7)
                                    {
                                        if (rp.Data.Month_stamp() > 0)
                                            return false;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        public QuestDetail GetQuestDetailById(int id)
        {
            // Returns the first quest with a matching Id, or null if there is none.
            for (int i = 0; i < List.Count; i++)
            {
                QuestDetail qd = List[i];
                if (qd.Id == id)
                {
                    return qd;
                }
            }
            return null;
        }

        // 更新 new 日常任务
        public void updateDaily(string daily_quest)
        {
            string[] str = daily_quest.Split(' ');
            for (int i = 0; i < List.Count; i++)
            {
                QuestDetail qd = List[i];
                if (qd != null)
                {
                    // Each quest takes its count from its own slot in the space-separated string,
                    // not from the loop index.
                    qd.Number = int.Parse(str[qd.Id - 1]);
                }
            }
        }

        // 更新 new 日常任务领奖状态
        public void updateComplete(string daily_complete)
        {
            char[] completeArray = daily_complete.ToCharArray();
            for (int i = 0; i < List.Count; i++)
            {
                QuestDetail qd = List[i];
                if (qd != null)
                {
                    // Each quest takes the digit at position Id - 1. Any character other than a
                    // digit makes int.Parse throw.
                    qd.Complete = int.Parse(completeArray[qd.Id - 1].ToString());
                }
            }
        }

        // 新手任务倒计时结束
        public bool NoviceQuestIsEnd()
        {
            bool end = false;
            RoleProxy rp = Facade.Instance.RetrieveProxy("RoleProxy") as RoleProxy;
            // The novice period ends once the register time plus the configured
            // "novice_quest_stamp" falls strictly before now. For example, register 1000, stamp
            // 500 and now 1600 give -100, so the period has ended. A result of exactly zero has
            // not ended yet.
            if ((rp.Data.RegisterTime + int.Parse(ConfigDataUtils.Instance().GetVal("novice_quest_stamp").ToString())) - ConfigDataUtils.Instance().GetNowTime() < 0)
            {
                end = true;
            }
            return end;
        }

        // 返回一个版本的在做的新手任务
        public NoviceQuestDetail GetShowNoviceQuest()
        {
            NoviceQuestDetail nqd = null;
            for (int i = 0; i < List_Novice.Count; i++)
            {
                NoviceQuestDetail qd = List_Novice[i];
                if (qd != null)
                {
                    // Complete is 0 for both claimable and in-progress quests, so the first
                    // unclaimed quest in list order is returned, or null if all are claimed.
                    if (qd.Complete == 0)
                    {
                        // 显示第一个未完成的任务
                        return qd;
                    }
                }
            }
            return nqd;
        }

        // 更新 new 新手任务
        public void updateNovice(string novice_quest)
        {
            string[] str = novice_quest.Split(' ');
            for (int i = 0; i < List_Novice.Count; i++)
            {
                NoviceQuestDetail qd = List_Novice[i];
                if (qd != null)
                {
                    // Uses the same id - 1 layout as the daily counts string.
                    qd.Number = int.Parse(str[qd.Id - 1]);
                }
            }
        }

        // 更新 new 新手任务领奖状态
        public void updateNoviceComplete(string novice_complete)
        {
            char[] completeArray = novice_complete.ToCharArray();
            for (int i = 0; i < List_Novice.Count; i++)
            {
                NoviceQuestDetail qd = List_Novice[i];
                if (qd != null)
                {
                    // Uses the same one-digit-per-quest layout as daily_complete.
                    qd.Complete = int.Parse(completeArray[qd.Id - 1].ToString());
                }
            }
        }

        // 更新日常宝箱领取
        public void updateDailyBox(int id)
        {
            // Marks box id as collected, with id counting from 1. For example, "000000" and id 3
            // give "001000".
            char[] boolArray = Daily_box.ToCharArray();
            boolArray[id - 1] = '1';
            Daily_box = new string(boolArray);
        }

    }
}
