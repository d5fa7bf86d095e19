/*
 * Holds the signed-in player's profile, currencies and owned heads, filled by SetInfo from a
 * server AMF object and emptied by Clear. The constructor starts an asynchronous load of the basic
 * head table, so Basic_head_list stays null until its callback runs. Head lookups compare expiry
 * stamps with the current time from ConfigDataUtils, and AddHead builds new entries from the basic
 * table. SetLevel and Month_stamp need info and payInfo to be set first.
 */
using AMF;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

namespace HotFix_Common
{
/// <summary>
/// 角色信息
/// </summary>
public class CharacterInfo
{
    public int Level { get; set; }
    /*玩家详细信息*/
    public PlayerDetail info { get; set; }
    /*玩家魔石数*/
    public int Stone{ get; set; }
    /*玩家金币数*/
    public int Gold{ get; set; }
    /*玩家点券数*/
    public int Money{ get; set; }
    /*玩家充值信息*/
    public PayInfo payInfo{ get; set; }
    /*玩家配卡系统召唤石*/
    public int CardSoul { get; set; }
    /*玩家配卡系统幸运值*/
    public string Luck_draw_times { get; set; }
    /*玩家普通货币经验数*/
    public int Exp { get; set; }
    /*玩家3v3战绩 胜利数+失败数*/
    public int Times3V3 { get; set; }
    /*玩家虚假姓名*/
    public int FlaseName { get; set; }
    /*玩家新手指引步骤*/
    public int Nav { get; set; }
    /*玩家天梯数*/
    public int Ladder { get; set; }
    /*免费改名次数*/
    public int Free_change_name;

    /*基础头像列表*/
    public JArray Basic_head_list;
    /*头像列表*/
    public List<HeadDetail> Head_list;
    /*注册时间*/
    public long RegisterTime;

    public CharacterInfo()
    {
        /*初始化基础头像列表*/
        SimpleLoader.LoadTextAsync("Json/basic_head.json", (dataJson) =>
        {
            // Assigned when the load completes; nothing waits on it.
            Basic_head_list = JArray.Parse(dataJson);
        });
    }

    /// <summary>
    /// 设置玩家信息 根据返回的数据
    /// </summary>
    /// <param name="data"></param>
    public void SetInfo(object data)
    {
        // Required keys are parsed with int.Parse, which throws FormatException on non-numeric
        // text; only head_list and register_time are checked for presence before reading.
        AMFObject _data = (AMFObject)data;
        /*设置玩家详细信息*/
        info = new PlayerDetail(int.Parse(_data["guid"].ToString()),
                                     _data["char_name"].ToString(),
                                     int.Parse(_data["level"].ToString()),
                                     1,
                                     1,
                                    int.Parse(_data["frame"].ToString()),
                                    int.Parse(_data["head"].ToString()));
        // PlayerDetail takes level, frame and head from the same data, with arena stars and ladder
        // fixed at 1; Sig_uid is set on its own because the constructor has no parameter for it.
        info.Sig_uid = int.Parse(_data["sig_uid"].ToString());
        /*设置玩家等级*/
        this.Level = int.Parse(_data["level"].ToString());
        /*设置玩家魔石数*/
        this.Stone = int.Parse(_data["stone"].ToString());
        /*设置玩家经验数*/
        this.Exp = int.Parse(_data["exp"].ToString());
        /*设置玩家金币数*/
        this.Gold = int.Parse(_data["gold"].ToString());
        /*设置玩家点券数*/
        this.Money = int.Parse(_data["money"].ToString());
        /*设置玩家配卡系统召唤石*/
        this.CardSoul = int.Parse(_data["card_soul"].ToString());
        /*设置玩家配卡系统幸运值*/
        this.Luck_draw_times = _data["luck_draw_times"].ToString();
        /*设置玩家新手导到步骤*/
        this.Nav = int.Parse(_data["nav"].ToString());
        /*设置玩家3v3战绩*/
        this.Times3V3 = int.Parse(_data["times_3v3"].ToString());
        /*设置玩家虚假姓名*/
        this.FlaseName = int.Parse(_data["false_name"].ToString());
        /* 初始化头像信息*/
        this.Head_list = new List<HeadDetail>();
        /*设置免费改名次数*/
        this.Free_change_name = int.Parse(_data["free_change_name"].ToString());
        // Head_list was just reset to empty, so heads from an earlier call are dropped; an absent
        // or non-enumerable head_list leaves it empty, and each element must be an AMFObject.
        if (_data.ContainsKey("head_list"))
        {
            /*设置玩家头像信息*/
            IEnumerable head_list = _data["head_list"] as IEnumerable;
            if (head_list != null)
            {
                foreach (var item in head_list)
                {
                    HeadDetail head_detail = new HeadDetail((AMFObject)item);
                    this.Head_list.Add(head_detail);
                }
            }
        }
        /*设置注册时间*/
         if (_data.ContainsKey("register_time"))
        {
            // Without register_time the previous RegisterTime value is kept.
            this.RegisterTime = long.Parse(_data["register_time"].ToString());
        }
    }

    /// <summary>
    /// 设置等级
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        Level = level;
        // Keeps Level and info.Level equal; info must already have been set by SetInfo.
        this.info.Level = level;
    }
    /// <summary>
    /// 获取基础头像信息
    /// </summary>
    /// <param name="id">头像id</param>
    /// <returns></returns>
    public JObject GetHeadObj(int id)
    {
        // Linear search on the id field; returns null before the async load completes or when no
        // entry matches.
        if (Basic_head_list != null)
        {
            for (int i = 0; i < Basic_head_list.Count; i++)
            {
                JObject data = Basic_head_list[i] as JObject;
                int head = data.Value<int>("id");
                if (head == id)
                {
                    return data;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 根据头像ID获取头像
    /// </summary>
    /// <param name="head_id"></param>
    /// <returns></returns>
    public HeadDetail GetHeadById(int head_id)
    {
        long sertime = ConfigDataUtils.Instance().GetNowTime();
        for (int i = 0; i < this.Head_list.Count; i++)
        {
            HeadDetail head = this.Head_list[i];
            if (head_id == head.Head_id)
            {
                // Returns the first entry with this id whose Overdue_stamp is 0 or later than the
                // current server time. Otherwise it returns null.
                if (head.Overdue_stamp == 0 || head.Overdue_stamp > sertime)
                {
                    return head;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 添加金币类头像
    /// </summary>
    /// <param name="head_id"></param>
    public void AddHead(int head_id)
    {
        HeadDetail head = GetHeadById(head_id);
        if (head == null)
        {
            // Only adds when no unexpired head with this id is owned. The table entry is taken by
            // position head_id - 1 rather than searched by id, e.g. head 3 reads element 2, and
            // the new entry's catalog comes from that element.
            JObject data = Basic_head_list[(head_id) - 1] as JObject;
            HeadDetail head_detail = new HeadDetail(head_id, data.Value<int>("catalog"),0);
            this.Head_list.Add(head_detail);
        }
    }
    /// <summary>
    /// 开通月卡剩余时间
    /// </summary>
    /// <returns></returns>
    public long Month_stamp()
    {
        long sertime = ConfigDataUtils.Instance().GetNowTime();
        // Remaining month-card time in GetNowTime's units, negative once Month_end has passed;
        // e.g. end 1000 and now 400 give 600. payInfo must be assigned first.
        return this.payInfo.Month_end - sertime;
    }

    /// <summary>
	/// 清除数据
	/// </summary>
	public void Clear()
    {
        // Resets info and the currency fields only; Nav, Ladder, Times3V3, Head_list,
        // Basic_head_list, payInfo and RegisterTime keep their values.
        info = null;
        /*玩家等级*/
        this.Level = 0;
        /*玩家魔石数*/
        this.Stone = 0;
        /*玩家经验数*/
        this.Exp = 0;
        /*玩家金币数*/
        this.Gold = 0;
        /*玩家点券数*/
        this.Money = 0;
        /*玩家配卡系统召唤石*/
        this.CardSoul = 0;
        /*玩家配卡系统幸运值*/
        this.Luck_draw_times = "";
    }

}

}
