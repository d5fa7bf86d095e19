/*
 * Registers RegisterGameMediator on the canvas, then registers a RoleProxy if none exists, so a
 * new RoleProxy appears only after the mediator; OnRemove drops only the mediator.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class RegisterGameFacade : Facade
    {
        public RegisterGameFacade(GameObject canvas)
        {
            this.RegisterMediator(new RegisterGameMediator(canvas));

            if ((HotFix_Common.RoleProxy)this.RetrieveProxy("RoleProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RoleProxy());
            }
        }

        public void OnRemove()
        {
            this.RemoveMediator("RegisterGameMediator");
        }
    }
}
