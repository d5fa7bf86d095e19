/*
 * Groups the player's friends, incoming friend requests and added players, plus the last page
 * number. The constructor creates all three lists empty and sets page_max to 1, so callers can add
 * entries without null checks.
 */
using System.Collections.Generic;
using AMF;
using UnityEngine;
using UnityEngine.UI;

namespace HotFix_Common
{
/**
* 朋友信息类
*/
public class FriendInfo
{
    /*玩家好友列表*/
    public List<FriendDetail> friend_list { get; set; }
    /*玩家添加好友的申请列表*/
    public List<FriendApplyDetail> apply_list { get; set; }
    /*玩家申请当好友 双击添加后 服务器推送改信息*/
    public List<PlayerDetail> add_list { get; set; }
    /*最后一页页数*/
    public int page_max  { get; set; }

    //构造函数
    public FriendInfo()
    {
        this.friend_list = new List<FriendDetail>();
        this.apply_list = new List<FriendApplyDetail>();
        this.add_list = new List<PlayerDetail>();
        this.page_max = 1;
    }

}

}
