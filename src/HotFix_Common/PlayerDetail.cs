using Newtonsoft.Json.Linq;

namespace HotFix_Common
{

/// <summary>
/// 玩家详细信息
/// </summary>
public class PlayerDetail
{

    /*玩家ID*/
    public int GUID { get; set; }
    /*玩家名称*/
    public string Name { get; set; }
    /*玩家等级*/
    public int Level { get; set; }
    /*玩家竞技场星数*/
    public int ArenaStars { get; set; }
    /*玩家竞技场天梯*/
    public int ArenaLadder { get; set; }

    /*VIP等级*/
    public int Vip_level { get; set; }

    /*头像框*/
    public int Frame { get; set; }
    /*头像*/
    public int Head { get; set; }
    /// <summary>
    /// Not set by either constructor, so callers assign it afterwards.
    /// </summary>
    public int Sig_uid { get; set; }
    /*是否被邀请*/
    public bool Invited { get; set; }

    /*最后一次检查时间*/
    public long Heart_stamp { get; set; }

    /*排名*/
    public int Ranking { get; set; }

    /*头像框类型 1:金币头像框 2:赛季头像框 3:高级赛季头像框*/
    public int Ad_idx { get; set; }

    /*vip显示开关 0:关闭vip标识 1:打开vip标识*/
    public int BVip { get; set; }

    /*ad_max_level类型 1:金币头像框 2:赛季头像框 3:高级赛季头像框*/
    public int Ad_max_level { get; set; }

    /*ad类型 2:赛季头像 3:赛季头像框*/
    public int Ad_Type { get;}

    /// <summary>
    /// Plain field, false until set. Not touched by the constructors.
    /// </summary>
    public bool b_apply = false;

    /// <summary>
    /// Ad_Type has no setter and ends up 0 here, while the other constructor defaults it to 1.
    /// </summary>
    public PlayerDetail()
    {
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="playerguid"></param>
    /// <param name="name"></param>
    /// <param name="level"></param>
    /// <param name="arena_stars"></param>
    /// <param name="arena_ladder"></param>
    /// <param name="frame"></param>
    /// <param name="head"></param>
    /// <param name="heart"></param>
    /// <param name="ranking"></param>
    /// <param name="ad_idx"></param>
    /// <param name="bVip"></param>
    public PlayerDetail(int playerguid, string name, int level, int arena_stars, int arena_ladder, int frame, int head, long heart = 0, int ranking = 0, int ad_idx = 0, int bVip = 0, int ad_max_level = 0, int ad_type = 1)
    {

        this.GUID = playerguid;
        this.Name = name;
        this.Level = level;
        this.ArenaStars = arena_stars;
        this.ArenaLadder = arena_ladder;
        this.Frame = frame;
        this.Head = head;
        this.Invited = false;
        this.Heart_stamp = heart;
        this.Ranking = ranking;
        this.Ad_idx = ad_idx;
        this.BVip = bVip;
        Ad_max_level = ad_max_level;
        // Ad_Type can be set only here, because the property is get-only.
        this.Ad_Type = ad_type;
    }
}

}
