using System;
using System.Collections;
using AMF;
using UnityEngine;

/// <summary>
/// The server's game configuration from config.get (key to value), and the server clock: the
/// answer's "server_time" (Unix seconds), when it has one, sets the offset from this machine's
/// clock.
/// </summary>
public class ConfigDataUtils
{
    static readonly ConfigDataUtils instance = new ConfigDataUtils();

    public static ConfigDataUtils Instance()
    {
        return instance;
    }

    Hashtable values = new Hashtable();
    long clockOffset;

    public void setData(object data)
    {
        values = data as AMFObject ?? new Hashtable();
        if (values.ContainsKey("server_time"))
        {
            clockOffset = long.Parse(values["server_time"].ToString()) - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }

    /// <summary>The value of a configuration key; null when the server sent none.</summary>
    public object GetVal(string key)
    {
        return values[key];
    }

    /// <summary>The server's time now, in Unix seconds.</summary>
    public long GetNowTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + clockOffset;
    }

    /// <summary>The Unix stamp of the start of the server's current day.</summary>
    public long GetNowDay0Stamp()
    {
        long now = GetNowTime();
        DateTime day = GetDateTimeByStamp(now).Date;
        return now - (long)(GetDateTimeByStamp(now) - day).TotalSeconds;
    }

    public DateTime GetDateTimeByStamp(long stamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(stamp).LocalDateTime;
    }

    /// <summary>A player's name colour: gold for a VIP, white otherwise.</summary>
    public Color GetVipNameColor(bool vip)
    {
        return vip ? new Color(1f, 0.84f, 0f) : Color.white;
    }

    PayItem[] payList;
    object payListSource;

    /// <summary>The top-up packs on sale, in shop order, from the configuration's "pay_list".</summary>
    public PayItem[] PayList
    {
        get
        {
            object source = GetVal("pay_list");
            if (payList == null || source != payListSource)
            {
                payListSource = source;
                System.Collections.Generic.List<PayItem> items = new System.Collections.Generic.List<PayItem>();
                if (source is IEnumerable entries)
                {
                    foreach (object entry in entries)
                    {
                        items.Add(new PayItem(entry as Hashtable));
                    }
                }
                payList = items.ToArray();
            }
            return payList;
        }
    }

    /// <summary>
    /// Asks the platform's store for the packs' prices in the player's currency. The platforms
    /// built here have no store SDK, so the configured prices stand.
    /// </summary>
    public void QueryProducts()
    {
    }
}
