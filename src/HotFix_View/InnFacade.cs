/*
 * Opens the inn view. It makes sure an InnProxy is registered, then creates and registers
 * InnMediator, exposed through the m property; OnUpdate forwards to it when set, and OnRemove
 * unregisters it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class InnFacade : Facade
    {
        public InnMediator m { get; set; }
        public InnFacade(GameObject canvas)
        {
            if ((HotFix_Common.InnProxy)this.RetrieveProxy("InnProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.InnProxy());
            }

            m = new InnMediator(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("InnMediator");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                m.Update();
            }
        }
    }
}
