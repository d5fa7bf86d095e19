/*
 * Pairs a pending friend request's sender with the request record id and its stamp, all set by the
 * constructor.
 */
namespace HotFix_Common
{

public class FriendApplyDetail
{
    /*好友申请玩家详细信息*/
    public PlayerDetail player { get; set; }
    /*申请记录ID*/
    public int Id;
    /*申请时间*/
    public int Stamp;

    //构造函数
    public FriendApplyDetail(PlayerDetail p, int id, int stamp)
    {
        this.player = p;
        this.Id = id;
        this.Stamp = stamp;
    }
}

}
