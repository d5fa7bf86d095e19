/*
 * Opens the ladder view. A LadderProxy is registered only if none exists yet, then LadderMediator
 * is registered on the canvas; OnRemove drops only the mediator.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class LadderFacade : Facade
    {
        public LadderFacade(GameObject canvas)
        {

            if ((HotFix_Common.LadderProxy)this.RetrieveProxy("LadderProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.LadderProxy());

                HotFix_Common.LadderProxy me = (HotFix_Common.LadderProxy)this.RetrieveProxy("LadderProxy");
            }
            this.RegisterMediator(new LadderMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("LadderMediator");
        }
    }
}
