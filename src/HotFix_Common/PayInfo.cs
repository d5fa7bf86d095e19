/*
 * Holds recharge state: the daily limit, the month-card end and its flags, the first-pay flags and
 * the points needed for the next VIP level.
 */
using UnityEngine;

namespace HotFix_Common
{
/// <summary>
/// 充值信息
/// </summary>
public class PayInfo
{

    /// <summary>
    /// 每日限制充值金额
    /// </summary>
    public  int Daily_rechager{ get; set; }
    /// <summary>
    /// 月卡领取标识
    /// </summary>
    public  char[] Month_get_list { get; set; }
    public  char[] Pay_first_list { get; set; }

    /// <summary>
    /// 月卡期限
    /// </summary>
    public  long Month_end { get; set; }
    /// <summary>
    /// 距离下一个VIP等级差的点卷
    /// </summary>
    public  int Money { get; set; }

    public PayInfo()
    {
    }

    public PayInfo(int daily_rechager, string month_get, long month_end, int money, string pay_first)
    {
        this.Daily_rechager = daily_rechager;
        // Each character of the string becomes one flag, e.g. 010 gives three entries; a null
        // string makes ToCharArray throw NullReferenceException.
        this.Month_get_list = month_get.ToCharArray();
        this.Month_end = month_end;
        this.Money = money;
        this.Pay_first_list = pay_first.ToCharArray();
    }
}
}
