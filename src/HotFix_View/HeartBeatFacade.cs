/*
 * Runs a periodic check from OnUpdate: every five seconds of summed frame time it calls the
 * heartbeat proxy's read, provided the link has no error, the battle-end flag is set and role data
 * is loaded. It also tracks the value from GetNowDay0Stamp, and when that value changes it
 * refreshes quest, adventure map, shop and arena data and sends ZERO_UPDATE_GAME.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class HeartBeatFacade : Facade
    {

        private const float M_Time = 5.0f;
        private float timmer = 0.0f;
        /// <summary>
        /// Created directly instead of through RegisterProxy, so it is reached only through this
        /// field.
        /// </summary>
        private HotFix_Common.HeartBeatProxy heartBeatProxy;
        /// <summary>
        /// Zero means no stamp has been recorded yet.
        /// </summary>
        private long Stamp;

        public HeartBeatFacade(GameObject canvas)
        {
            this.heartBeatProxy = new HotFix_Common.HeartBeatProxy();
        }

        public void OnUpdate()
        {
            this.timmer += Time.deltaTime;
            if (this.timmer >= M_Time)
            {
                // The timer restarts at zero and drops any overshoot; at 60 frames per second,
                // about 300 frames pass between checks.
                this.timmer = 0.0f;
                if (this.heartBeatProxy != null && !HotFix_Common.RemoteClient.Instance.LinkError && HotFix_Common.GameData.g_bBattleEnd)
                {
                    HotFix_Common.RoleProxy roleProxy = Facade.Instance.RetrieveProxy("RoleProxy") as HotFix_Common.RoleProxy;
                    if (roleProxy != null && roleProxy.Data.info != null)
                    {
                        this.heartBeatProxy.read();
                        long Day0 = ConfigDataUtils.Instance().GetNowDay0Stamp();
                        // The first pass only records the stamp; refreshes happen only when a
                        // later pass sees a different value.
                        if (this.Stamp == 0)
                        {
                            this.Stamp = Day0;
                        } else
                        {
                            if (this.Stamp != Day0)
                            {
                                this.Stamp = Day0;

                                HotFix_Common.QuestProxy questProxy = Facade.Instance.RetrieveProxy("QuestProxy") as HotFix_Common.QuestProxy;
                                questProxy.Update_Stamp = Day0;
                                // Resets the saved QuestUpdate key before the quest proxy reloads.
                                PlayerPrefs.SetInt("QuestUpdate", 0);
                                questProxy.getInfo();

                                HotFix_Common.AdventureMapProxy advProxy = Facade.Instance.RetrieveProxy("AdventureMapProxy") as HotFix_Common.AdventureMapProxy;
                                advProxy.GetInfo();

                                HotFix_Common.ShopProxy shopProxy = Facade.Instance.RetrieveProxy("ShopProxy") as HotFix_Common.ShopProxy;
                                if (shopProxy == null)
                                {
                                    // ShopProxy is the only proxy in this refresh that gets
                                    // created here when missing.
                                    this.RegisterProxy(new HotFix_Common.ShopProxy());
                                    shopProxy = this.RetrieveProxy("ShopProxy") as HotFix_Common.ShopProxy;
                                }
                                shopProxy.getInfo();

                                HotFix_Common.ArenaProxy arenaProxy = this.RetrieveProxy("ArenaProxy") as HotFix_Common.ArenaProxy;
                                arenaProxy.GetArenaInfo();

                                this.SendNotification("ZERO_UPDATE_GAME");
                            }
                        }
                    }
                }
            }
        }
    }
}
