using System;

/// <summary>The versions this client runs: from the settings.</summary>
public static class VersionConfig
{
    public static string app_version = Settings.Get("app_version", "1.0");
    public static string res_version = Settings.Get("res_version", "1");
}

/// <summary>
/// The version check at start-up: brings the bundles up to date, then reports whether it went
/// through and whether a new hot-fix was fetched (the setting "hotfix_updated"; no update server
/// here). A fetched hot-fix is in place after the restart, so it is reported once a run.
/// </summary>
public class VersionMgr
{
    public static readonly VersionMgr instance = new VersionMgr();

    bool hotfixReported;

    public void StartCheckVersion(Action<bool, bool> callback)
    {
        bool hotfixUpdated = !hotfixReported && Settings.Get("hotfix_updated", "false") == "true";
        hotfixReported |= hotfixUpdated;
        SingletonAutoMono<DownloadMgr>.getInstance().StartDownload(ABManager.StartAppBundles, () => callback(true, hotfixUpdated));
    }
}
