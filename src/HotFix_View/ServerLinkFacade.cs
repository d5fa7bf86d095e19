/*
 * Registers ServerLinkMediator on the canvas. OnUpdate calls its update only when the mediator
 * exists and its bUpdate flag is true, and OnRemove unregisters it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ServerLinkFacade : Facade
    {
        public ServerLinkMediator m;
        public ServerLinkFacade(GameObject canvas)
        {
            m = new ServerLinkMediator(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("ServerLinkMediator");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                if (m.bUpdate)
                {
                    m.update();
                }
            }
        }
    }
}
