/*
 * Sets up the arena screen by registering the arena mediator and a top-info mediator on the
 * canvas. It then makes sure role, arena and troop proxies exist and asks the troop proxy for
 * troop data. OnUpdate forwards to the arena mediator, and OnRemove drops both mediators but
 * leaves the proxies registered.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ArenaFacade : Facade
    {
        private ArenaMediator m;
        private TopInfoMediator TopInfo;
        public ArenaFacade(GameObject canvas)
        {
            m = new ArenaMediator(canvas);
            this.RegisterMediator(m);
            TopInfo = new TopInfoMediator(canvas, "ArenaTopInfo");
            this.RegisterMediator(TopInfo);

            // Each proxy is looked up by name first and created only when none is registered, so
            // an existing proxy and its data are kept.
            if ((HotFix_Common.RoleProxy)this.RetrieveProxy("RoleProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RoleProxy());
            }

            if ((HotFix_Common.ArenaProxy)this.RetrieveProxy("ArenaProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.ArenaProxy());

                HotFix_Common.ArenaProxy me = (HotFix_Common.ArenaProxy)this.RetrieveProxy("ArenaProxy");
            }

            HotFix_Common.TroopProxy t = this.RetrieveProxy("TroopProxy") as HotFix_Common.TroopProxy;
            if (t == null)
            {
                this.RegisterProxy(new TroopProxy());
                t = this.RetrieveProxy("TroopProxy") as HotFix_Common.TroopProxy;
            }
            t.GetTroop();
        }

        public void OnUpdate()
        {
            if (m != null)
            {
                m.update();
            }
        }

        public void OnRemove()
        {
            this.RemoveMediator("ArenaMediator");
            // Removal goes through the kept TopInfo instance's name rather than a literal string.
            this.RemoveMediator(TopInfo.name);
        }
    }
}
