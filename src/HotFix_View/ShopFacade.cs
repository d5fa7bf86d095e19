/*
 * Opens the shop. It reuses or registers a ShopProxy, registers ShopMediator and a top-info
 * mediator on the canvas, then asks the proxy for shop info; OnUpdate ticks ShopMediator and
 * OnRemove drops both mediators.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ShopFacade : Facade
    {
        private ShopMediator m;
        private TopInfoMediator TopInfo;
        public ShopFacade(GameObject canvas)
        {
            HotFix_Common.ShopProxy me = this.RetrieveProxy("ShopProxy") as HotFix_Common.ShopProxy;
            if (me == null)
            {
                this.RegisterProxy(new HotFix_Common.ShopProxy());

                me = this.RetrieveProxy("ShopProxy") as HotFix_Common.ShopProxy;
            }
            m = new ShopMediator(canvas);
            this.RegisterMediator(m);
            TopInfo = new TopInfoMediator(canvas, "ShopTopInfo");
            this.RegisterMediator(TopInfo);
            // getInfo is requested on every construction, after both mediators are registered.
            me.getInfo();
        }

        public void OnRemove()
        {
            this.RemoveMediator("ShopMediator");
            this.RemoveMediator(TopInfo.name);
        }

        public void OnUpdate()
        {
            if (m != null)
            {
                m.update();
            }
        }
    }
}
