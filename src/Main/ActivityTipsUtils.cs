using System.Collections.Generic;
using System.Reflection;
using HotFix_Common;
using PureMVC.Patterns;

/// <summary>
/// Whether an activity has a reward to claim, for the badges of the activity list and of the
/// main screen's activity button. The badge of activity id is the public method "Tip_" + id.
/// </summary>
public class ActivityTipsUtils
{
    static ActivityTipsUtils instance;

    public static ActivityTipsUtils Instance()
    {
        if (instance == null)
        {
            instance = new ActivityTipsUtils();
        }
        return instance;
    }

    /// <summary>The activities proxy of the signed-in player, kept until Clear.</summary>
    ActivityProxy proxy;

    ActivityInfo Info
    {
        get
        {
            if (proxy == null)
            {
                proxy = Facade.Instance.RetrieveProxy(ActivityProxy.NAME) as ActivityProxy;
            }
            return proxy?.Info;
        }
    }

    /// <summary>Forgets the signed-out player's activities.</summary>
    public void Clear()
    {
        proxy = null;
    }

    /// <summary>True when any activity on show has a badge.</summary>
    public bool ActivityTips()
    {
        if (Info == null)
        {
            return false;
        }
        List<ActivityDetail> list = Info.GetActivityShowList();
        for (int i = 0; i < list.Count; i++)
        {
            MethodInfo tip = GetType().GetMethod("Tip_" + list[i].GetVal("id"));
            if (tip != null && tip.Invoke(this, null) is bool show && show)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>First top-up (activity 1): paid, and the reward not yet claimed.</summary>
    public bool Tip_activity_first_charge()
    {
        return Info != null && Info.GetRoleRewardById(1).Sort == 0 && Info.Pay_all > 0;
    }

    /// <summary>Daily login (activity 2): a day left to claim and none claimed today.</summary>
    public bool Tip_activity_daily_login()
    {
        if (Info == null)
        {
            return false;
        }
        RoleRewardDetail reward = Info.GetRoleRewardById(2);
        return reward.Sort < Info.GetActivityRewardById(2).Count && ConfigDataUtils.Instance().GetNowDay0Stamp() > reward.Stamp;
    }
}
