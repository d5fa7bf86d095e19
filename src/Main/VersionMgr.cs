using System;

/// <summary>The versions this client runs: from the settings.</summary>
public static class VersionConfig
{
    public static string app_version = Settings.Get("app_version", "1.0.0");
    public static string res_version = Settings.Get("res_version", "1");
}

/// <summary>
/// The version check at start-up: brings the bundles up to date, then reports whether it went
/// through and whether a new hot-fix was fetched (the setting "hotfix_updated"; no update server
/// here).
/// </summary>
public class VersionMgr
{
    public static readonly VersionMgr instance = new VersionMgr();

    public void StartCheckVersion(Action<bool, bool> callback)
    {
        bool hotfixUpdated = Settings.Get("hotfix_updated", "false") == "true";
        SingletonAutoMono<DownloadMgr>.getInstance().StartDownload(ABManager.StartAppBundles, () => callback(true, hotfixUpdated));
    }
}
