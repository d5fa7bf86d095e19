namespace SDKBase
{
    /// <summary>The platforms the client is built for; each has its own sign-in and store SDK.</summary>
    public enum Platform
    {
        None,
        Local,
        Editor,
        Windows,
        WindowsEditor,
        Android,
        Android_SEAWAY,
        IOS,
        Ios,
        iOS,
        playit,
        Tencent,
        Taptap,
        VIVO,
        ZS,
        JP,
        KR,
        AD,
        SELDEZA,
        Build_0
    }

    /// <summary>A platform's SDK as the client drives it.</summary>
    public abstract class PlatformSDK
    {
        /// <summary>True once the SDK has started and signed the player in.</summary>
        public abstract bool CheckIsInitSDK();
    }
}
