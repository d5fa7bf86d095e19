/*
 * Drives the startup screen: the constructor finds the progress bar and its label, then starts a
 * version check whose callback either asks the player to restart, after a new hotfix assembly was
 * downloaded, or loads the login scene. Update refreshes the bar on each call. On Windows and in
 * the editor it reads asset bundle preload progress and also enters the login scene once
 * preloading finishes; on other platforms it reads download progress. The bEnterLoginScene flag is
 * set when the login coroutine starts, and Update checks it so it does not start that coroutine
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using LobbyCommand;
using HotFix_Common;

namespace HotFix_View
{
    class StartAppMediator : Mediator
	{
		public new const string NAME = "StartAppMediator";

		UnityEngine.UI.Scrollbar scrollbar;
		UnityEngine.UI.Text txtProgress;

		/// <summary>
		/// Set by EnterLoginScene; Update checks it before starting that coroutine.
		/// </summary>
		bool bEnterLoginScene = false;
		string currentAbName = null;

		public StartAppMediator(UnityEngine.GameObject root) : base(NAME)
        {
			scrollbar = GameUtility.GetChildComponent<UnityEngine.UI.Scrollbar>(root, "Scrollbar");
			txtProgress = GameUtility.GetChildComponent<UnityEngine.UI.Text>(scrollbar.gameObject, "lblVal");

            VersionMgr.instance.StartCheckVersion(
                (bool result, bool hotfixUpdated) =>
                {
                    // A failed check stops here and leaves the startup screen showing with no
                    // scene change.
                    if (!result)
                    {
                        return;
                    }
                    LocaleManager.InitLocalJson();
                    if (hotfixUpdated)
                    {
                        //注释：下载了新的HotFix.dll，重启App并跳过热更
                        CoroutineManager.DoCoroutine(ReloadStartAppScene());
                    }
                    else
                    {
                        CoroutineManager.DoCoroutine(EnterLoginScene());
                    }
                });

		}

		/// <summary>
		/// An empty list subscribes this mediator to no notifications.
		/// </summary>
		public override IList<string>    ListNotificationInterests()
		{
			IList<string> notifications = new List<string>();

			return notifications;
		}

		public override void HandleNotification(INotification notification)
        {
			switch (notification.Name)
            {

			}
		}

		System.Collections.IEnumerator EnterLoginScene()
        {
            bEnterLoginScene = true;

			yield return new WaitForSeconds(0.01f); 

			SimpleLoader.LoadSceneAsync("LoginScene");
		}

		System.Collections.IEnumerator ReloadStartAppScene()
        {
			yield return new WaitForSeconds(0.01f); 

            AlertRequest.Instance.show(AlertRequest.ButtonType.OK, RestartApp, LocaleManager.GetStringById(LocaleManager.SYSTEM, "Alert", "RestartApp"));
        }

        void RestartApp()
        {
            SDKManager.Instance.SDKRestartApp();
        }

		public void Update()
        {
			float progress = 0;

            if (SDKManager.Instance.GetPlatformId() == SDKBase.Platform.Windows ||
                SDKManager.Instance.GetPlatformId() == SDKBase.Platform.WindowsEditor)
            {
				if (currentAbName == null || currentAbName != SingletonAutoMono<ABManager>.getInstance().getPreloadABName())
                {
					// Records the bundle now being preloaded so a change of name can be noticed on
					// the next call.
					currentAbName = SingletonAutoMono<ABManager>.getInstance().getPreloadABName();
					progress = 1;
				}

				if (SingletonAutoMono<ABManager>.getInstance().IsStartAppInited())
                {
					progress = 1;
					if (!bEnterLoginScene)
					{
						CoroutineManager.DoCoroutine(EnterLoginScene());
					}
				}
                else
                {
					progress = SingletonAutoMono<ABManager>.getInstance().getPreloadProgress();
				}
            }
            else
            {
				// Outside Windows and the editor the login transition comes only from the version
				// check callback, not from here.
				progress = SingletonAutoMono<DownloadMgr>.getInstance().getDownProgress();
			}

			// Mathf.Lerp clamps progress to 0..1 for the bar, while the label uses the raw value
			// truncated: 0.456 gives size 0.456 and "45%".
			scrollbar.size = Mathf.Lerp(0, 1, progress);
			txtProgress.text = string.Format("{0}%", (int)(progress * 100));
        }
    }
}
