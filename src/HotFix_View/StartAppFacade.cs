/*
 * Registers StartAppMediator on the canvas and keeps it privately; OnUpdate forwards to its Update
 * while it is set, and OnRemove unregisters it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class StartAppFacade : Facade
    {
        private StartAppMediator mediator;
        public StartAppFacade(GameObject canvas)
        {
            mediator = new StartAppMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("StartAppMediator");
        }

        public void OnUpdate()
        {
            if(mediator != null)
            {
                mediator.Update();
            }
        }
    }
}
