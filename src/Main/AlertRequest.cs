using UnityEngine.SceneManagement;

/// <summary>
/// The alert window's request: its text, buttons and callbacks, read by the alert screen that
/// show opens ("AlertScene").
/// </summary>
public class AlertRequest
{
    public static readonly AlertRequest Instance = new AlertRequest();

    public delegate void callBack();

    public enum ButtonType
    {
        OK,
        ONE,
        TWO,
        ONE_BUTTON,
        One,
        Once,
        Single,
        Confirm,
        Cancel,
        NO,
        YES_NO,
        YesAndNo,
        Ok_Cancel,
        BT_Submit_Cancel,
        confirm,
        confirm_and_close
    }

    public ButtonType AlertBtnType;
    public string AlertText = "";
    public callBack OkCallback;
    public callBack CancelCallback;
    public string BtnOkTextUrl = "";
    public string BtnCloseTextUrl = "";
    public bool CloseWindow = true;

    public void show(ButtonType type, callBack okCallback, string text, string btnOkText = "", string btnOkIcon = "", bool closeWindow = true)
    {
        show(type, okCallback, null, text, btnOkText, btnOkIcon, "", "", closeWindow);
    }

    /// <summary>The two unnamed strings are the buttons' icons, which this build has none of.</summary>
    public void show(ButtonType type, callBack okCallback, callBack cancelCallback, string text, string btnOkText, string btnOkIcon, string btnCloseText, string btnCloseIcon, bool closeWindow)
    {
        AlertBtnType = type;
        OkCallback = okCallback;
        CancelCallback = cancelCallback;
        AlertText = text;
        BtnOkTextUrl = btnOkText ?? "";
        BtnCloseTextUrl = btnCloseText ?? "";
        CloseWindow = closeWindow;
        // An alert already open is built again with the new request.
        GameUtility.UnloadSceneByExist("AlertScene");
        SimpleLoader.LoadSceneAsync("AlertScene", null, LoadSceneMode.Additive, false);
    }
}
