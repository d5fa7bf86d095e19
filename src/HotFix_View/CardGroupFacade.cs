/*
 * Opens the card group view. It reuses or registers a TroopProxy, registers CardGroupView on the
 * canvas, then calls GetTroop on the proxy; OnRemove drops only the view.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CardGroupFacade : Facade
    {
        public CardGroupFacade(GameObject canvas)
        {
            HotFix_Common.TroopProxy troopProxy= this.RetrieveProxy("TroopProxy") as HotFix_Common.TroopProxy;
            if (troopProxy == null)
            {
                this.RegisterProxy(new HotFix_Common.TroopProxy());
                troopProxy = this.RetrieveProxy("TroopProxy") as HotFix_Common.TroopProxy;
            }
            this.RegisterMediator(new CardGroupView(canvas));
            // GetTroop runs on every construction, even when the proxy already existed.
            troopProxy.GetTroop();
        }

        public void OnRemove()
        {
            this.RemoveMediator("CardGroupView");
        }
    }
}
