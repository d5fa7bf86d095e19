/*
 * One friend entry: the friend's player data, the Gift flag, the last chat stamp and a chat index
 * that defaults to 0.
 */
namespace HotFix_Common
{

public class FriendDetail
{
    /*玩家详细信息*/
    public PlayerDetail player { get; set; }
    /*赠曙标识 1已赠送*/
    public int Gift;
    /*最近一次聊天时间*/
    public int Stamp;
    /*聊天index*/
    public int Chat_idx;

    //构造函数
    public FriendDetail(PlayerDetail p, int gift, int stamp ,int chat_idx = 0)
    {
        this.player = p;
        this.Gift = gift;
        this.Stamp = stamp;
        this.Chat_idx = chat_idx;
    }
}

}
