/*
 * Holds the data models for per-race level records, the role's activity and reward state, and the
 * race list. ActivityInfo builds its reward and activity lists from a server object and loads two
 * nested JSON tables in the background. Its lookups then search those lists, and missing reward
 * records are created on demand. RaceInfo wraps a given race list with lookup by id and a shared
 * level update.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace HotFix_Common
{
    /// <summary>
    /// Pairs a race id with the level currently open for it.
    /// </summary>
    public class RaceDetail
    {
        public int Id { set; get; }
        public int Level { set; get; }

        public RaceDetail() { }

        public RaceDetail(int id, int level)
        {
            Id = id;
            Level = level;
        }
    }

    public class ActivityInfo
    {
        public List<RoleRewardDetail> List { set; get; }
        /// <summary>
        /// Raw activity configs from the server, searched by the string field "id" and by show
        /// window.
        /// </summary>
        private List<ActivityDetail> System_Activity_List;
        /// <summary>
        /// Outer position is an activity id minus one, and the inner list holds that activity's
        /// reward rows.
        /// </summary>
        public List<List<ActivityRewardDetail>> ActivityRewardList;                     // 活动奖励表
        public List<List<ActivityAchievementDetail>> ActivityAchievementList;           // 成就活动对应成就表

        public int Pay_all;         //总付费
        public int Pay_today;       //当日付费

        public ActivityInfo() 
        {
        }

        public ActivityInfo(AMF.AMFObject data)
        {
            // Casts the "list" value to AMFObject and walks it as an IEnumerable, turning each
            // element into one RoleRewardDetail.
            var rewardList = (AMF.AMFObject)data["list"];
            Pay_all = int.Parse(data["money"].ToString());
            Pay_today = int.Parse(data["money_today"].ToString());
            List = new List<RoleRewardDetail>();
            if(rewardList != null)
            {
                var list = rewardList as System.Collections.IEnumerable;
                if (list != null)
                {
                    foreach (var obj in list)
                    {
                        RoleRewardDetail rd = new RoleRewardDetail((AMF.AMFObject)obj);
                        List.Add(rd);
                    }
                }
            }

            // 系统活动信息
            System_Activity_List = new List<ActivityDetail>();
            var systemActivityList = (AMF.AMFObject)data["system_activity_config"];
            if (systemActivityList != null)
            {
                var list = systemActivityList as System.Collections.IEnumerable;
                if (list != null)
                {
                    foreach (var obj in list)
                    {
                        ActivityDetail rd = new ActivityDetail((AMF.AMFObject)obj);
                        System_Activity_List.Add(rd);
                    }
                }
            }

            // 活动奖励信息
            ActivityRewardList = new List<List<ActivityRewardDetail>>();
            // Both table loads are async, so ActivityRewardList and ActivityAchievementList stay
            // empty until their callbacks run.
            SimpleLoader.LoadTextAsync("Json/basic_activity_reward.json", dataJson =>
            {
                var jsonArray = JArray.Parse(dataJson);
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    var arr = jsonArray[i] as JArray;
                    List<ActivityRewardDetail> rewards = new List<ActivityRewardDetail>();
                    for (int j = 0; j < arr.Count; j++)
                    {
                        var obj = arr[j] as JObject;
                        var ard = new ActivityRewardDetail(obj);
                        rewards.Add(ard);
                    }
                    ActivityRewardList.Add(rewards);
                }
            });

            // 成就活动对应成就ID
            ActivityAchievementList = new List<List<ActivityAchievementDetail>>();
            SimpleLoader.LoadTextAsync("Json/basic_activity_achievement.json", dataJson =>
            {
                var jsonArray = JArray.Parse(dataJson);
                for (int i = 0; i < jsonArray.Count; i++)
                {
                    var arr = jsonArray[i] as JArray;
                    List<ActivityAchievementDetail> achiList = new List<ActivityAchievementDetail>();
                    for (int j = 0; j < arr.Count; j++)
                    {
                        var obj = arr[j] as JObject;
                        var ard = new ActivityAchievementDetail(obj);
                        achiList.Add(ard);
                    }
                    ActivityAchievementList.Add(achiList);
                }
            });
        }

        public ActivityDetail GetActivityById(string idName)
        {
            for (int i = 0; i < System_Activity_List.Count; i++)
            {
                ActivityDetail ac = System_Activity_List[i];
                // Compares as strings, so the id must match the config's text exactly.
                if (ac.GetVal("id").ToString() == idName)
                {
                    return ac;
                }
            }
            return null;
        }

        // 获取显示的活动列表
        public List<ActivityDetail> GetActivityShowList()
        {
            List<ActivityDetail> tmpList = new List<ActivityDetail>();
            long nowTime = ConfigDataUtils.Instance().GetNowTime();
            for (int i = 0; i < System_Activity_List.Count; i++)
            {
                ActivityDetail ac = System_Activity_List[i];
                string startTime = ac.GetVal("startShowTime").ToString();
                string endTime = ac.GetVal("endShowTime").ToString();
                // 开始时间
                DateTime dt = Convert.ToDateTime(startTime);
                // Subtracts a fixed tick offset from the UTC tick count and divides by 10,000,000
                // ticks per second. The whole-second value is then compared directly with
                // GetNowTime().
                long ticksForStartTime = (dt.ToUniversalTime().Ticks - 621355968000000000L) / 10000000;
                // 结束时间
                DateTime endDt = Convert.ToDateTime(endTime);
                long ticksForEndTime = (endDt.ToUniversalTime().Ticks - 621355968000000000L) / 10000000;
                // Both bounds are exclusive: an activity is not shown at the exact start or end
                // second.
                if (nowTime > ticksForStartTime && nowTime < ticksForEndTime)
                {
                    tmpList.Add(ac);
                }
            }
            return tmpList;
        }

        /**     获取登陆领奖列表       **/
        public RoleRewardDetail GetRoleRewardById(int id)
        {
            RoleRewardDetail rrd = null;
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].Id == id)
                {
                    rrd = List[i];
                    break;
                }
            }
            // When no record matches, a blank one with zero Sort and Stamp and empty strings is
            // added to List. Later calls then return the same instance.
            if (rrd == null)
            {
                rrd = new RoleRewardDetail();
                rrd.Id = id;
                rrd.Sort = 0;
                rrd.Stamp = 0;
                rrd.Data = "";
                rrd.Extra = "";
                List.Add(rrd);
            }
            return rrd;
        }

        // 获取活动的奖励信息
        public List<ActivityRewardDetail> GetActivityRewardById(int id)
        {
            List<ActivityRewardDetail> ardList = new List<ActivityRewardDetail>();
            int idIndex = id - 1;
            // Activity id 1 maps to position 0. An id past the table's end gets a new empty list
            // rather than the stored one.
            if (idIndex < ActivityRewardList.Count)
            {
                return ActivityRewardList[idIndex];
            }
            return ardList;
        }

        /// <summary>
        /// Replaces the first record whose Id equals id, or appends rd when none matches. rd's own
        /// Id is not checked against id.
        /// </summary>
        public void UpdateRoleRewardById(int id, RoleRewardDetail rd)
        {
            RoleRewardDetail rrd = null;
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].Id == id)
                {
                    List[i] = rd;
                    rrd = rd;
                    break;
                }
            }
            if (rrd == null)
            {
                List.Add(rd);
            }
        }

    }

    public class RaceInfo
    {
        public List<RaceDetail> List { set; get; }
        public JArray BossLevelReqData;

        public RaceInfo() { }

        // 初始化
        public RaceInfo(List<RaceDetail> list)
        {
            // Keeps the caller's list instance, so changes made through either reference are
            // shared.
            List = list;
        }
        // 根据id获取职业详情
        public RaceDetail GetRaceById(int id)
        {
            RaceDetail rd = null;
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].Id == id)
                {
                    rd = List[i];
                    break;
                }
            }
            return rd;
        }
        // 每日职业开放关卡变化
        public void UpdateLevel(int level)
        {
            // Sets the same open level on every race.
            for (int i = 0; i < List.Count; i++)
            {
                List[i].Level = level;
            }
        }
    }
}
