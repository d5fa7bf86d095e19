/*
 * Builds guild data from server AMF objects: GuildDetail for a guild's fields, GuildMember for one
 * member, and GuildInfo for the player's own guild with its roster. GuildInfo's AMF constructor
 * fills only title and the id, name and level of my_guild. setData reads the full guild from the
 * nested info object and rebuilds member_list from members. addMember appends to member_list, so
 * setData must run first, since neither constructor creates that list.
 */
using AMF;
using System.Collections;
using System.Collections.Generic;

namespace HotFix_Common
{

/// <summary>
/// 军团基本信息
/// </summary>
public class GuildDetail
{
    /*军团ID*/
    public int id { get; set; }
    /*军团名称*/
    public string guild_name { get; set; }
    /*军团等级*/
    public int level { get; set; }
    /*经验*/
    public int exp { get; set; }
    /*公告1*/
    public string notice1 { get; set; }
    /*宣言2*/
    public string notice2 { get; set; }
    /*icon*/
    public int icon { get; set; }
    /*人数*/
    public int number { get; set; }
    /*天赋分配*/
    public string talent { get; set; }
    /*天赋期望*/
    public string talent_exp { get; set; }
    /*申请军团的标识*/
    public int isApply = 0;
    /*军团长名称*/
    public string chairman_name { get; set; }

    public GuildDetail() { }
    public GuildDetail(AMFObject obj)
    {
        // Every key read here must be present, and numeric ones go through int.Parse, which throws
        // FormatException on non-numeric text. isApply is not read and stays 0.
        this.id = int.Parse(obj["id"].ToString());
        this.level = int.Parse(obj["level"].ToString());
        this.guild_name = obj["guild_name"].ToString();
        this.exp = int.Parse(obj["exp"].ToString());
        this.notice1 = obj["notice1"].ToString();
        this.notice2 = obj["notice2"].ToString();
        this.icon = int.Parse(obj["icon"].ToString());
        this.number = int.Parse(obj["number"].ToString());
        this.talent = obj["talent"].ToString();
        this.talent_exp = obj["talent_exp"].ToString();
        this.talent_exp = obj["talent_exp"].ToString();
        this.chairman_name = obj["chairman_name"].ToString();
    }
}


/// <summary>
/// 军团所有信息
/// </summary>
public class GuildInfo
{

    /*军团简单信息*/
    public GuildDetail my_guild { get; set; }
    /*军团头衔 0为成员 1为军团长 2为军团副团长*/
    public int title { get; set; }
    /*军团天赋洗练次数*/
    public int talent_times { get; set; }
    /*军团成员列表*/
    public List<GuildMember> member_list { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    public GuildInfo() { }
    public GuildInfo(AMFObject obj)
    {
        this.title = int.Parse(obj["title"].ToString());
        this.my_guild = new GuildDetail();
        this.my_guild.id = int.Parse(obj["id"].ToString());
        this.my_guild.guild_name = obj["guild_name"].ToString();
        this.my_guild.level = int.Parse(obj["level"].ToString());
    }

    public void setData(AMFObject obj)
    {
        // title, talent_times and the guild fields sit under info, while members is a sibling key
        // at the top level.
        AMFObject data = obj["info"] as AMFObject;
        this.title = int.Parse(data["title"].ToString());
        this.talent_times = int.Parse(data["talent_times"].ToString());
        this.my_guild = new GuildDetail(data);
        // A fresh list replaces any previous roster; a missing or non-enumerable members value
        // leaves it empty.
        member_list = new List<GuildMember>();
        IEnumerable members = obj["members"] as IEnumerable;
        if (members != null)
        {
            foreach (var item in members)
            {
                GuildMember gmember = new GuildMember((AMFObject)item);
                this.member_list.Add(gmember);
            }
        }
    }

    /// <summary>
    /// 添加成员
    /// </summary>
    /// <param name="obj"></param>
    public void addMember(AMFObject obj)
    {
        GuildMember gmember = new GuildMember(obj);
        this.member_list.Add(gmember);
    }
}


/// <summary>
/// 军团成员信息
/// </summary>
public class GuildMember
{
    /*玩家详细信息*/
    public PlayerDetail player { get; set; }
    /*成员军团头衔 0为成员 1为军团长 2为军团副团长*/
    public int title { get; set; }
    /*成员为军团的贡献值*/
    public int integral { get; set; }
    /*我领取了天赋福利的次数*/
    public int talent_times { get; set; }

    public GuildMember(AMFObject obj)
    {
        // Arena stars are fixed at 1, the ladder comes from arena_ladder, and the int-parsed heart
        // value widens to the long heart parameter.
        this.player = new PlayerDetail(
            int.Parse(obj["playerguid"].ToString()),
            obj["char_name"].ToString(),
            int.Parse(obj["level"].ToString()),
            1,
            int.Parse(obj["arena_ladder"].ToString()),
            int.Parse(obj["frame"].ToString()),
            int.Parse(obj["head"].ToString()),
            int.Parse(obj["heart"].ToString()));
        // talent_times is not in the data read here and stays 0.
        this.title = int.Parse(obj["title"].ToString());
        this.integral = int.Parse(obj["integral"].ToString());
    }


}

}
