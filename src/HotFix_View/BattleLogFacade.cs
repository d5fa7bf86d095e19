/*
 * Opens the battle log view. A LogProxy is registered only if none exists under that name, then
 * BattleLogMediator is registered on the canvas; OnRemove drops only the mediator.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using HotFix_Common;
using UnityEngine;

namespace HotFix_View
{
    public class BattleLogFacade : Facade
    {
        public BattleLogFacade(GameObject canvas)
        {

            if ((HotFix_Common.LogProxy)this.RetrieveProxy("LogProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.LogProxy());
                HotFix_Common.LogProxy me = (HotFix_Common.LogProxy)this.RetrieveProxy("LogProxy");
            }

            this.RegisterMediator(new BattleLogMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleLogMediator");
        }
    }
}
