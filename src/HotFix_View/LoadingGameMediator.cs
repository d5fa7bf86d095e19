/*
 * Runs the game loading screen. Once the gray material is ready it reads Json/init_proxy.json,
 * initializes the card, unit, AI and adventure-map managers, starts the local service if needed
 * and logs the role in. A LOGIN_SUCCESS that carries a guid, or a later CREATE_SUCCESS, lets
 * update report the login to the SDK and start Next_init. Next_init registers the listed proxies
 * one at a time, and each PROXY_INIT_SUCCESS triggers the next one. When the list is empty
 * mainScene is loaded additively, and MAIN_INIT_COMPLETE unloads the loading scene. This class
 * never calls update itself, so its owner must call it repeatedly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Logger = Loggers.Logger;
using HotFix_Common;
using AMF;
using Newtonsoft.Json.Linq;

namespace HotFix_View
{
    public class LoadingGameMediator : Mediator
    {
        public new const string NAME = "LoadingGameMediator";

        /// <summary>
        /// JSON array of objects whose "name" field names a proxy class, taken from the front one
        /// per step.
        /// </summary>
        JArray proxy_list;

        GameObject _root;

        public int z;

        private Scrollbar scr;
        private TextMeshProUGUI lblProgress;
        /// <summary>
        /// The progress fraction is load_idx / load_all, read before the increment, so with 4
        /// entries the bar shows 0%, 25%, 50% and 75%.
        /// </summary>
        int load_idx = 0;
        int load_all = 0;
        /// <summary>
        /// Set by LOGIN_SUCCESS or CREATE_SUCCESS and consumed once by update.
        /// </summary>
        bool bCanInit = false;

        AccountProxy a_proxy;
        RoleProxy r_proxy;

        /// <summary>
        /// Set only on the preload platform path; while true, update shows the asset preload
        /// progress.
        /// </summary>
        bool bPreloadShow = false;
        string currentAbName = null;

        public LoadingGameMediator(GameObject root) : base(NAME)
        {
            LoadingManager.Instance.close();
            _root = root;
            scr = GameUtility.GetChildComponent<Scrollbar>(_root, "Scrollbar");
            lblProgress = GameUtility.GetChildComponent<TextMeshProUGUI>(_root, "Scrollbar/lblVal");
            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Build_0)
            {
                _root.transform.Find("login_tips").gameObject.SetActive(false);
            }
            GameUtility.UnloadSceneByExist("RealmScene");
            // startInit runs only after the gray material has been prepared.
            SingletonAutoMono<LoadPreloadRes>.getInstance().InitGrayMaterial(delegate
            {
                startInit();
            });
        }

        void startInit()
        {
            SimpleLoader.LoadTextAsync("Json/init_proxy.json", delegate (string dataJson)
            {
                proxy_list = JArray.Parse(dataJson);
                load_all = proxy_list.Count;

                // The Inited checks skip managers that are already initialized.
                if (!CardManager.Instance.Inited)
                    CardManager.Instance.Init();
                if (!UnitManager.Instance.Inited)
                    UnitManager.Instance.Init();
                if (!AIManager.Instance.Inited)
                    AIManager.Instance.Init();
                if (!AdventureMapManager.Instance.Inited)
                    AdventureMapManager.Instance.Init();

                a_proxy = (AccountProxy)Facade.RetrieveProxy("AccountProxy");
                r_proxy = (RoleProxy)Facade.RetrieveProxy("RoleProxy");

                // Starts the local service with the realm IP and "project" plus the app version
                // when it is not ready yet, and logs in from its callback; otherwise it logs in at
                // once.
                if (!RemoteClient.Instance.bLocalOk)
                {
                    RemoteClient.Instance.initLocalService(a_proxy.realm.Ip, "project" + VersionConfig.app_version, initLocalOk);
                }
                else
                {
                    r_proxy.login(a_proxy.sig_uid);
                }
            });
        }

        void initLocalOk()
        {
            r_proxy.login(a_proxy.sig_uid);
        }

        /// <summary>
        /// The first block runs once per login, because bCanInit is cleared before begin, and it
        /// waits until the card, unit and adventure-map managers report Inited.
        /// </summary>
        public void update() {
            if (bCanInit && CardManager.Instance.Inited && UnitManager.Instance.Inited && AdventureMapManager.Instance.Inited) {
                bCanInit = false;

                SDKManager.Instance.SDKLoginGame(r_proxy.Data.info.GUID.ToString(), r_proxy.Data.info.Level, r_proxy.Data.info.Name, a_proxy.realm.Id.ToString(), a_proxy.realm.Name, a_proxy.sig_uid.ToString());

                begin();
            }

            if (bPreloadShow)
            {
                float f = 0;
                if (currentAbName == null || currentAbName != SingletonAutoMono<ABManager>.getInstance().getPreloadABName())
                {
                    currentAbName = SingletonAutoMono<ABManager>.getInstance().getPreloadABName();
                    f = 1;
                }

            	// When the main bundle init succeeds, polling stops and the scene load and
            	// simulated fill start, as in OnInitSuccessed.
            	if (SingletonAutoMono<ABManager>.getInstance().isMainInitSuccessed()) {
            	    bPreloadShow = false;
                	f = 1;
                	SimpleLoader.LoadSceneAsync("mainScene", null, LoadSceneMode.Additive);
                	CoroutineManager.DoCoroutine(Simulatedload());
            	}
            	else
            	    f = SingletonAutoMono<ABManager>.getInstance().getPreloadProgress();

                // Lerp from 0 to 1 gives f clamped to that range, and the label rounds up, so f =
                // 0.421 shows "43%".
                scr.size = Mathf.Lerp(0, 1, f);
                lblProgress.text = Math.Ceiling(f * 100.0f) + "%";
            }
        }
        /// <summary>
        /// Adds 0.01 to the bar every 0.3 seconds until it is full; from 0.75 that takes 25 steps,
        /// about 7.5 seconds, unless Unload sets the bar to 1 first.
        /// </summary>
        IEnumerator Simulatedload()
        {
            while(scr.size < 1) 
            {
                scr.size += 0.01f;
                lblProgress.text = Math.Ceiling(scr.size * 100.0f) + "%";
                yield return new WaitForSeconds(0.3f);
            }
        }

        public void begin() {
            Next_init();
        }

        /// <summary>
        /// Takes the first entry, resolves "HotFix_Common." plus its name, creates that proxy with
        /// its parameterless constructor, registers it and calls its public "init" by reflection;
        /// the next entry waits for PROXY_INIT_SUCCESS. Returns true only when the list was already
        /// empty, and begin ignores the result.
        /// </summary>
        bool Next_init() {
            bool bReturn = false;
            if (proxy_list.Count > 0) {
                JObject _json = proxy_list[0] as JObject;
                proxy_list.RemoveAt(0);
                // Type.GetType returns null for an unknown name, and Activator.CreateInstance then
                // throws.
                Type type = Type.GetType("HotFix_Common." + _json.Value<string>("name"));
                Proxy proxy = (Proxy)Activator.CreateInstance(type);
                Facade.RegisterProxy(proxy);

                type.GetMethod("init").Invoke(proxy, null);

                float f = (float)load_idx / (float)load_all;

                scr.size = Mathf.Lerp(0, 1, f);
                lblProgress.text = Math.Ceiling(f * 100.0f) + "%";
                load_idx++;
            }
            else {
                load_idx = load_all;
                bReturn = true;

                PlayerPrefs.SetString("MainTypeScene", "1");

                OnInitSuccessed();
            }
            return bReturn;
        }

        void OnInitSuccessed() {
            // On SELDEZA, loading the scene waits for the asset preload that update polls.
            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.SELDEZA)
            {
                bPreloadShow = true;
            }
            else
            {
                SimpleLoader.LoadSceneAsync("mainScene", null, LoadSceneMode.Additive);
                CoroutineManager.DoCoroutine(Simulatedload());
            }
        }

        public void setDebugLbl(string str)
        {
        }

        public override IList<string> ListNotificationInterests()
        {
            List<string> list = new List<string>
            {
                "INIT_PROXY_SUCCESS",
                "PROXY_INIT_SUCCESS",
                "LOGIN_SUCCESS",
                "CREATE_SUCCESS",
                "MAIN_INIT_COMPLETE"
            };
            return list;
        }

        public override void HandleNotification(INotification notification)
        {
            switch (notification.Name)
            {
                case "PROXY_INIT_SUCCESS":
                    {
                        Next_init();
                        break;
                    }

                case "LOGIN_SUCCESS":
                    {
                        // A login reply without a "guid" key means there is no role yet, so
                        // CreateRoleScene is opened and CREATE_SUCCESS later sets bCanInit.
                        Hashtable rsp = notification.Body as AMFObject;
                        if (!rsp.ContainsKey("guid"))
                        {
                            SimpleLoader.LoadSceneAsync("CreateRoleScene", null, LoadSceneMode.Additive);

                        }
                        else
                        {
                            bCanInit = true;
                        }
                        break;
                    }

                case "CREATE_SUCCESS":
                    {
                        bCanInit = true;
                        break;
                    }

                case "MAIN_INIT_COMPLETE":
                    {
                        CoroutineManager.DoCoroutine(Unload());
                        break;
                    }
            }
        }

        /// <summary>
        /// Fills the bar, waits 0.01 seconds of real time so the full bar can be drawn, then
        /// unloads LoadingGame1Scene.
        /// </summary>
        IEnumerator Unload()
        {
            scr.size = 1;
            lblProgress.text = "100%";
            yield return new WaitForSecondsRealtime(0.01f);
            GameUtility.UnloadScene("LoadingGame1Scene");
        }
    }
}
