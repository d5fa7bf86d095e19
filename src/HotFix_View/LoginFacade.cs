/*
 * Opens the login view. It makes sure an AccountProxy exists, registers LoginMediator on the
 * canvas, then makes sure a RoleProxy exists; OnRemove drops only the mediator.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class LoginFacade : Facade
    {

        public LoginFacade(GameObject canvas)
        {
            if ((HotFix_Common.AccountProxy)this.RetrieveProxy("AccountProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.AccountProxy());
            }
            this.RegisterMediator(new LoginMediator(canvas));

            // When no RoleProxy exists yet, it is created only after LoginMediator has been
            // registered.
            if ((HotFix_Common.RoleProxy)this.RetrieveProxy("RoleProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RoleProxy());
            }
        }

        public void OnRemove()
        {
            this.RemoveMediator("LoginMediator");
        }
    }
}
