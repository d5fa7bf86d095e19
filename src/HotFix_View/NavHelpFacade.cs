/*
 * Registers NavHelpMediator for the canvas and unregisters it by name; the class has internal
 * access.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    class NavHelpFacade : Facade
    {
        public NavHelpFacade(GameObject canvas)
        {
            this.RegisterMediator(new NavHelpMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("NavHelpMediator");
        }
    }
}
