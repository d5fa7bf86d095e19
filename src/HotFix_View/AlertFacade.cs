/*
 * Shows the alert view by registering AlertMediator on the given canvas, and unregisters it by
 * name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class AlertFacade : Facade
    {
        public AlertFacade(GameObject canvas)
        {
            this.RegisterMediator(new AlertMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("AlertMediator");
        }
    }
}
