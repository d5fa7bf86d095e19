/// <summary>A span of seconds as the screens show it, with the locale's units.</summary>
public static class DateFormatUtils
{
    static string Unit(string id)
    {
        return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", id);
    }

    /// <summary>Days and hours, e.g. "2d 5h"; hours alone under a day. A negative span shows as 0.</summary>
    public static string ToDayDH(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long days = seconds / 86400;
        long hours = seconds % 86400 / 3600;
        return days > 0 ? days + Unit("Day") + " " + hours + Unit("Hour") : hours + Unit("Hour");
    }

    /// <summary>Days, hours and minutes, e.g. "14d 23h 59m". A negative span shows as 0.</summary>
    public static string ToDayHM(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return seconds / 86400 + Unit("Day") + " " + seconds % 86400 / 3600 + Unit("Hour") + " " + seconds % 3600 / 60 + Unit("Minute");
    }

    /// <summary>Minutes and seconds, "mm:ss".</summary>
    public static string ToMinuteSeconds(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }
}
