/*
 * Runs the account and realm calls against the login service through RemoteClient and reports each
 * result as a PureMVC notification. Login and Register store the credentials in fields, then pass
 * RemoteClient a continuation that builds one AMFObject argument and calls doCall. Each reply
 * arrives in a matching private callback, which updates the public state (sig_uid, realm, auth_key
 * and the identity fields) and sends one of the string constants. A login reply that carries a
 * realm leads straight into loginToRealm. Later calls reuse the sig_uid stored by the last login
 * or register reply, so one of those must have completed first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using AMF;

namespace HotFix_Common
{
  public class AccountProxy : Proxy
  {
    public const string NAME = "AccountProxy";
    public string auth_key = "";
    /// <summary>
    /// Stays -1 until a login reply carries a non-null "adult" value, and is not reset when a later
    /// reply leaves it out.
    /// </summary>
    public int adult = -1;
    public string Age_Tips = "";
    /// <summary>
    /// Created once in the constructor, and getRealmListCallback appends to it through AddRealm;
    /// nothing here clears it between fetches.
    /// </summary>
    public RealmInfo info;
    /// <summary>
    /// Set from the "realm" entry of a login reply or by loginRealmCallback, whichever runs last.
    /// </summary>
    public RealmDetail realm;
    public int sig_uid;
    public string idcard;
    public string realname;
    /// <summary>
    /// Holds the credentials between the public call and the init continuation, because initLogin
    /// and initRegister take no arguments.
    /// </summary>
    private string login_name;
    private string login_password;
    public long deleted;
        
    public const string REALM_LIST_GET_SUCCESS = "REALM_LIST_GET_SUCCESS";
    public const string ACCOUNT_REGISTER_SUCCESS = "ACCOUNT_REGISTER_SUCCESS";
    public const string ACCOUNT_LOGIN_SUCCESS = "ACCOUNT_LOGIN_SUCCESS";
    public const string AUTO_LOGIN_FAIL = "AUTO_LOGIN_FAIL";
    public const string GET_NOTICE_SUCCESS = "GET_NOTICE_SUCCESS";
    public const string CERTIFICATION_SUCCESS = "CERTIFICATION_SUCCESS";
    public const string REGISTER_SUCCESS = "REGISTER_SUCCESS";
    public const string UN_DELETE_ACCOUNT_SUCCESS = "UN_DELETE_ACCOUNT_SUCCESS";
    public const string LINK_ERRO_SUCCESS = "LINK_ERRO_SUCCESS";

    public AccountProxy(): base(NAME)
    {
      info = new RealmInfo();
    }

    public void Login(string username, string password)
    {
      login_name = username;
      login_password = password;

      // initLogin runs only when RemoteClient calls it back, which is why the credentials are
      // stored in fields first.
      RemoteClient.Instance.initLoginService(initLogin);
    }

    private void initLogin()
    {
      List<object> argments = new List<object>();
      AMFObject hash = new AMFObject();
      hash.Add ("password", login_password);
      hash.Add ("save", 1);
      // Sends back the token that an earlier login or register reply saved through XMLManage.
      string token = XMLManage.Instance.getVal("token");
      hash.Add("token", token);
      // With an initialised SDK, the username is the SDK UID and the SDK login data goes along.
      // Otherwise the stored username is sent with platform "local".
      if(SDKManager.Instance.sdk != null && SDKManager.Instance.sdk.CheckIsInitSDK())
      {
        hash.Add("username",SDKManager.Instance.GetUID());
        hash.Add("data",SDKManager.Instance.SDKLoginData);
        // Enum.GetName turns the platform id into its member name, so the server receives a name
        // string rather than the numeric value.
        string platform = Enum.GetName(SDKManager.Instance.GetPlatformId().GetType(),SDKManager.Instance.GetPlatformId());
        UnityTools.Log("Login, platform: "+platform);
        hash.Add("platform",platform);
      }
      else
      {
        hash.Add("username",login_name);
        hash.Add("platform","local");
      }
      
      argments.Add(hash);

      RemoteClient.Instance.doCall("account.login", argments, loginAccountCallback, RemoteClient.services_login);
		}
		
    private void loginAccountCallback(object data)
    {
      //此时到的sig_uid是realm的sig_uid
      AMFObject response = (AMFObject)data;
      // int.Parse throws if "sig_uid" is missing or not numeric, and the code after it then never
      // runs.
      sig_uid = int.Parse(response["sig_uid"].ToString());
      // The stored token is replaced only when the reply includes one; otherwise the previous
      // token is kept for the next login.
      if (response.ContainsKey("token"))
      {
        XMLManage.Instance.Change("token", response["token"].ToString());
      }

      // idcard is cleared to null when the reply has none, whereas adult, realname and deleted
      // keep their earlier values when absent.
      if (response.ContainsKey("idcard")&&response["idcard"]!=null)
      {
        idcard = response["idcard"].ToString();
        SDKManager.Instance.SetIdCard(idcard);
      }
      else
      {
        idcard = null;
      }
      if (response.ContainsKey("adult")&&response["adult"]!=null)
      {
        adult = int.Parse(response["adult"].ToString());
      }
      if (response.ContainsKey("realname")&&response["realname"]!=null)
      {
        realname = response["realname"].ToString();
      }
      if (response.ContainsKey("deleted")&&response["deleted"]!=null)
      {
        deleted = long.Parse(response["deleted"].ToString());
      }

      // With a realm present, "auth_key" must also be in the reply, and loginToRealm is called
      // with realm 1 and that key. Without a realm, the login counts as finished at once.
      if (response.ContainsKey("realm")&&response["realm"]!=null)//*有重定向域，登陆重定向域
      {
        AMFObject realm_obj = response["realm"] as AMFObject;
        realm = new RealmDetail(int.Parse(realm_obj["id"].ToString()), realm_obj["ip"].ToString(),realm_obj["name"].ToString());
        auth_key = response["auth_key"].ToString();
        loginToRealm(sig_uid, 1,auth_key);
      }
      else
      {
        //*仅返回realm列表
        SendNotification(ACCOUNT_LOGIN_SUCCESS);
      }
      // Runs in both branches right after the realm request is issued, not after
      // loginRealmCallback completes.
      SDKManager.Instance.SDKLoginSuccessed(null);
      
    }
    public void Register(string username, string password)//注册
		{
      login_name = username;
      login_password = password;

      RemoteClient.Instance.initLoginService(initRegister);
		}

    private void initRegister()
    {

      List<object> argments = new List<object>();

      AMFObject hash = new AMFObject();

      hash.Add("username", login_name);

      hash.Add("password", login_password);
      hash.Add("platform", "local");

      argments.Add(hash);

      RemoteClient.Instance.doCall("account.register", argments, registerCallback, RemoteClient.services_login);
    }

    private void registerCallback(object data)
    {
      AMFObject response = (AMFObject)data;
      RoleProxy role = (RoleProxy)Facade.RetrieveProxy(RoleProxy.NAME);

      // Stores sig_uid, token and username so that the next initLogin sends this token back.
      sig_uid = int.Parse(response["sig_uid"].ToString());

      XMLManage.Instance.Change("token", response["token"].ToString());
      XMLManage.Instance.Change("username", response["username"].ToString());

      SendNotification(REGISTER_SUCCESS);

    }   

    /// <summary>
    /// The sig_uid parameter hides the field, so the value passed in is sent, not the stored one.
    /// </summary>
    public void getRealmList(int sig_uid)
    {
      List<object> argments = new List<object>();

      AMFObject hash = new AMFObject();

      hash.Add("sig_uid", sig_uid);

      argments.Add(hash);

      RemoteClient.Instance.doCall("realm.getList", argments, getRealmListCallback, RemoteClient.services_login);
    }

    private void getRealmListCallback(object data)
    {
      
      // If data is not enumerable, no realms are added but REALM_LIST_GET_SUCCESS is still sent.
      // Each element is cast to AMFObject, so any other element type throws.
      IEnumerable receivers = data as IEnumerable;
      
      if (receivers != null)
      {
        
        foreach (AMFObject realm in receivers)
        {
          RealmDetail detail = new RealmDetail(
            int.Parse(realm["id"].ToString()), realm["ip"].ToString(), realm["name"].ToString()
          );
          info.AddRealm(detail);
        }

        
      }
      SendNotification(REALM_LIST_GET_SUCCESS);
    }

    /// <summary>
    /// The auth_key parameter hides the field and defaults to the empty string.
    /// </summary>
    public void loginToRealm(int sig_uid, int realm, string auth_key="")
    {
      List<object> argments = new List<object>();

      AMFObject hash = new AMFObject();

      hash.Add("sig_uid", sig_uid);

      hash.Add("realm", realm);

      hash.Add("auth_key", auth_key);
      
      argments.Add(hash);

      RemoteClient.Instance.doCall("account.loginToRealm", argments, loginRealmCallback, RemoteClient.services_login);
    }

    private void loginRealmCallback(object data)
    {
      AMFObject realm_obj = data as AMFObject;
      // Replaces realm with the server's choice, and only then signals login success.
      realm = new RealmDetail(int.Parse(realm_obj["id"].ToString()), realm_obj["ip"].ToString(),realm_obj["name"].ToString());
      SendNotification(ACCOUNT_LOGIN_SUCCESS);

    }

    public void getNotice()
    {
      List<object> argments = new List<object>();

      AMFObject hash = new AMFObject();
      
      argments.Add(hash);

      RemoteClient.Instance.doCall("notice.get", argments, getNoticeCallback, RemoteClient.services_login);
    }

    private void getNoticeCallback(object data)
    {
      AMFObject response = data as AMFObject;
      // Age_Tips changes only when the key is present, and the whole reply goes out as the
      // notification body.
      if (response.ContainsKey("age_tips"))
      {
        Age_Tips = response["age_tips"].ToString();
      }
      SendNotification(GET_NOTICE_SUCCESS,response);
    }

    /// <summary>
    /// The parameters hide the fields of the same names; the fields are updated only from the reply
    /// in certificationCallback.
    /// </summary>
    public void certification(string idcard, string realname)//实名认证
    {
      List<object> argments = new List<object>();

      AMFObject hash = new AMFObject();

      hash.Add("sig_uid", sig_uid);
      hash.Add("idcard", idcard);
      hash.Add("realname", realname);
      
      argments.Add(hash); 

      RemoteClient.Instance.doCall("account.certification", argments, certificationCallback, RemoteClient.services_login);
    }

    private void certificationCallback(object data)
    {
      AMFObject response = data as AMFObject;
      if (response.ContainsKey("idcard")&&response["idcard"]!=null)
      {
        idcard = response["idcard"].ToString();
      }
      if (response.ContainsKey("realname")&&response["realname"]!=null)
      {
        realname = response["realname"].ToString();
      }
      // A certification reply must carry "auth_key". Completion is then signalled through
      // loginToRealm and its ACCOUNT_LOGIN_SUCCESS.
      auth_key = response["auth_key"].ToString();
      loginToRealm(sig_uid, 1,auth_key);
    }
    
    /// <summary>
    /// The request carries only the current sig_uid; the data argument is not read.
    /// </summary>
    public void UndeleteAccount(object data)
    {
      List <object>argments = new List<object>();
      
      AMFObject hash =new AMFObject();
      
      hash["sig_uid"] = sig_uid;
      argments.Add(hash);
      RemoteClient.Instance.doCall("account.undeleteAccount", argments, UndeleteCallback, RemoteClient.services_login);
    }
    
    private void UndeleteCallback(object data)
    {
      SendNotification(UN_DELETE_ACCOUNT_SUCCESS);
    }

    /// <summary>
    /// Sends the scene name with sig_uid, and switchSceneCallback ignores the reply, so no
    /// notification follows.
    /// </summary>
    public void switchScene(string sceneName)
    {
      List <object>argments = new List<object>();
      AMFObject hash =new AMFObject();
      
      hash["sig_uid"] = sig_uid;
      hash["scene"] = sceneName;
      argments.Add(hash);
      RemoteClient.Instance.doCall("account.switchScene", argments, switchSceneCallback, RemoteClient.services_login);
      
    }

    private void switchSceneCallback(object data)
    {
      
    }
    
    /// <summary>
    /// Reports the given text with the current sig_uid, and linkErroCallback sends
    /// LINK_ERRO_SUCCESS without reading the reply.
    /// </summary>
    public void linkError(string content)
    {
      List <object>argments = new List<object>();
      AMFObject hash = new AMFObject();
      
      hash["sig_uid"] = sig_uid;
      hash["content"] = content;
      argments.Add(hash);
      RemoteClient.Instance.doCall("account.linkError", argments, linkErroCallback, RemoteClient.services_login);
    }

    private void linkErroCallback(object data)
    {
      SendNotification(LINK_ERRO_SUCCESS);
    }
  }
}
