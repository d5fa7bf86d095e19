/*
 * Registers SetupMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View {
    public class SetupFacade : Facade
    {
        public SetupFacade(GameObject canvas)
        {
            this.RegisterMediator(new SetupMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("SetupMediator");
        }
    }
}
