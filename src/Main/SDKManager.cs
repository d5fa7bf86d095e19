using System;
using SDKBase;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The platform SDK behind one face: sign-in, store, account and links. The platform is the
/// setting "platform". On playit the game's own username and password form signs in, so there is
/// no SDK (sdk is null) and the UID is the saved "username", the account signed in or registered.
/// The other platforms' SDKs are not part of this build: a stand-in signs in at once as the
/// account the setting "sdk_account" names (none by default).
/// </summary>
public class SDKManager
{
    public static readonly SDKManager Instance = new SDKManager();

    /// <summary>The platform's SDK; null where the platform has none.</summary>
    public PlatformSDK sdk => GetPlatformId() == Platform.playit ? null : signIn;

    static readonly PlatformSDK signIn = new SignInStandIn();

    /// <summary>Stand-in of the platforms' sign-in SDK: started as soon as it is asked.</summary>
    class SignInStandIn : PlatformSDK
    {
        public override bool CheckIsInitSDK() => true;
    }

    /// <summary>What the SDK's sign-in returned, sent on with the account login.</summary>
    public string SDKLoginData = "";

    string uid = "";
    string idCard;

    public Platform GetPlatformId()
    {
        return Enum.TryParse(Settings.Get("platform", "playit"), out Platform p) ? p : Platform.playit;
    }

    public string GetPlatformName()
    {
        return GetPlatformId().ToString();
    }

    public string GetUID()
    {
        return sdk == null ? XMLManage.Instance.getVal("username") : uid;
    }

    public void SetIdCard(string idcard)
    {
        idCard = idcard;
    }

    /// <summary>Signs in as the account "sdk_account" names and answers on LoginMediator.PLATFORM_LOGIN_SUCCESSED next frame.</summary>
    public void SDKLogin(string json = null)
    {
        Debug.Log("SDKLogin " + GetPlatformName() + (json ?? ""));
        SDKLoginData = json ?? "";
        uid = Settings.Get("sdk_account");
        Loom.QueueOnMainThread(() => PureMVC.Patterns.Facade.Instance.SendNotification("LoginMediator.PLATFORM_LOGIN_SUCCESSED"));
    }

    /// <summary>Told when the account login was answered.</summary>
    public void SDKLoginSuccessed(object data)
    {
    }

    /// <summary>Tells the SDK which role entered which realm.</summary>
    public void SDKLoginGame(string guid, int level, string roleName, string realmId, string realmName, string account)
    {
    }

    public void SDKOpenService()
    {
        Application.OpenURL(Settings.Get("service_url", "http://127.0.0.1/service"));
    }

    public void SDKOpenPrivacy()
    {
        Application.OpenURL(Settings.Get("privacy_url", "http://127.0.0.1/privacy"));
    }

    public void SDKOpenBBS()
    {
        Application.OpenURL(Settings.Get("bbs_url", "http://127.0.0.1/bbs"));
    }

    public void SDKOpenChildPrivacy()
    {
        Application.OpenURL(Settings.Get("child_privacy_url", "http://127.0.0.1/child_privacy"));
    }

    /// <summary>Tells the store that a paid order was delivered.</summary>
    public void SDKCompleteOrder(string data)
    {
        Debug.Log("SDKCompleteOrder " + data);
    }

    public void SDKLogout()
    {
        uid = "";
    }

    public void SDKDeleteAccount(string account, string nickname)
    {
        Debug.Log("SDKDeleteAccount " + account + " " + nickname);
    }

    /// <summary>Starts the app again from its start screen.</summary>
    public void SDKRestartApp()
    {
        SceneManager.LoadScene("StartAppScene");
    }

    public void SDKQuit()
    {
        Application.Quit();
    }

    public void LaunchAppMarket()
    {
        Application.OpenURL(Settings.Get("app_market_url", "http://127.0.0.1/"));
    }

    /// <summary>
    /// Hands a server order (its number "CpOrderNumber" and its pack "ProductId") to the platform's
    /// billing, which asks the store for the pack. Billing answers on SDKManagerMediator.ON_PAY;
    /// the billing stand-in answers every order unpaid (Code 1) at once, and the purchase waits in
    /// the store; a payment the store takes later is answered paid (Code 0).
    /// </summary>
    public void SDKPay(string order)
    {
        var json = Newtonsoft.Json.Linq.JObject.Parse(order);
        InAppPurchasingManager.Instance?.Purchase(json);
        var answer = new Newtonsoft.Json.Linq.JObject { ["Code"] = 1, ["CpOrderNumber"] = json["CpOrderNumber"], ["TransNo"] = "" };
        PureMVC.Patterns.Facade.Instance.SendNotification("SDKManagerMediator.ON_PAY", answer.ToString());
    }

    /// <summary>
    /// Asks the platform's billing for purchases paid but not yet confirmed by the server; each
    /// would be answered on SDKManagerMediator.ON_PAY. The billing stand-in never takes a payment,
    /// so nothing is pending.
    /// </summary>
    public void SDKCheckOrderStatus()
    {
    }
}
