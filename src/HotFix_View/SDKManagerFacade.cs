/*
 * Takes no canvas. It registers a parameterless SDKManagerMediator, forwards OnUpdate to it while
 * set, and unregisters it by name; the class is internal.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    class SDKManagerFacade : Facade
    {
        public SDKManagerMediator m { get; set; }

        public SDKManagerFacade()
        {
            m = new SDKManagerMediator();
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("SDKManagerMediator");
        }

        public void OnUpdate()
        {
            if (m != null)
            {
                m.OnUpdate();
            }
        }
    }
}
