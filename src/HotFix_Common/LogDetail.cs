/*
 * Turns one battle-log record from the server into fields for the player and for the opponent,
 * whose keys carry a d_ prefix. The constructor is the only place the get-only properties can be
 * set. It parses ranks, team slots, result and timing, then builds a PlayerDetail for each side
 * with level fixed at 1, zero stars and a zero heart stamp. Optional keys fall back to defaults:
 * empty strings for the card lists and 0 for the VIP and frame-type values.
 */
using AMF;

namespace HotFix_Common
{
/// <summary>
/// 战斗日志详细信息
/// </summary>
public class LogDetail
{
    /*战斗标识码*/
    public long arena_code { get; set; }

    /*玩家详细信息*/
    public PlayerDetail player
    {
        get;

    }

    /*玩家队伍位置*/
    public int troop_idx
    {
        get;

    }
    /*玩家头像框*/
    public int ad_idx;
    /*对方头像框*/
    public int d_ad_idx;
    /*对方玩家详细信息*/
    public PlayerDetail d_player
    {
        get;

    }
    /*对方队伍位置*/
    public int d_troop_idx
    {
        get;

    }

    /// <summary>
    /// 是否交换队伍位置 1交换
    /// </summary>
    public int isChange { get; set; }
    /// <summary>
    /// 胜利标识 0为失败 1为胜利 2平局
    /// </summary>
    public int win { get; set; }

    /// <summary>
    /// 战斗日志产生时间
    /// </summary>
    public string stamp { get; set; }

    /*玩家排名*/
    public int ranking
    {
        get;

    }
    /*对方排名*/
    public int d_ranking
    {
        get;

    }

    /// <summary>
    /// 时间系数 120为普通时间 110为加速时间
    /// </summary>
    public int timeFrame { get; set; }

    /*玩家战斗时卡组卡牌ID集合*/
    public string cards = "";
    /*对方战斗时卡组卡牌ID集合*/
    public string d_cards = "";

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="obj"></param>
    public LogDetail(AMFObject obj)
    {
        this.arena_code = long.Parse(obj["arena_code"].ToString());
        this.isChange = int.Parse(obj["isChange"].ToString());
        this.d_troop_idx = int.Parse(obj["d_troop_idx"].ToString());
        this.troop_idx = int.Parse(obj["troop_idx"].ToString());
        // Rankings are parsed before the PlayerDetail objects are built because both values are
        // passed into them.
        this.ranking = int.Parse(obj["ranking"].ToString());
        this.d_ranking = int.Parse(obj["d_ranking"].ToString());
        /*防止返回空值，用ContainsKey先判断*/
        if (obj.ContainsKey("cards")&& obj["cards"] != null)
        {
            this.cards = (obj["cards"]).ToString();
        }
        if (obj.ContainsKey("d_cards")&& obj["d_cards"] != null)
        {
            this.d_cards = (obj["d_cards"]).ToString();
        }
        this.win = int.Parse(obj["win"].ToString());
        this.stamp = obj["stamp"].ToString();
        // win, stamp and timeFrame are required keys; stamp is kept as text.
        this.timeFrame = int.Parse(obj["timeFrame"].ToString());
        // VIP flags live only in these locals and reach the data solely through the PlayerDetail
        // arguments; a missing key means 0.
        int bVip = 0, d_bVip = 0;
        if (obj.ContainsKey("bVip"))
            bVip = int.Parse(obj["bVip"].ToString());
        if (obj.ContainsKey("d_bVip"))
            d_bVip = int.Parse(obj["d_bVip"].ToString());
        // ad_idx and d_ad_idx are stored on this object and are also passed to each PlayerDetail.
        if (obj.ContainsKey("ad_idx"))
            ad_idx = int.Parse(obj["ad_idx"].ToString());
        if (obj.ContainsKey("d_ad_idx"))
            d_ad_idx = int.Parse(obj["d_ad_idx"].ToString());
        //初始化玩家信息
        this.player = new PlayerDetail(int.Parse(obj["guid"].ToString()),
                                      obj["name"].ToString(),
                                      1,
                                      0,
                                      int.Parse(obj["ladder"].ToString()),
                                      int.Parse(obj["frame"].ToString()),
                                      int.Parse(obj["head"].ToString()),
                                      0L, ranking, ad_idx, bVip);
        //初始化对方玩家信息
        this.d_player = new PlayerDetail(int.Parse(obj["d_guid"].ToString()),
                                      obj["d_name"].ToString(),
                                      1,
                                      0,
                                      int.Parse(obj["d_ladder"].ToString()),
                                      int.Parse(obj["d_frame"].ToString()),
                                      int.Parse(obj["d_head"].ToString()),
                                      0L, d_ranking, d_ad_idx, d_bVip);
    }
}

}
