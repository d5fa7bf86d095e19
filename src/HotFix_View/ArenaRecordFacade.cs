/*
 * Opens the arena record view. It makes sure an ArenaProxy is registered, reusing any existing
 * one, then registers ArenaRecordMediator on the canvas; OnRemove unregisters only that mediator
 * by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ArenaRecordFacade : Facade
    {
        public ArenaRecordFacade(GameObject canvas)
        {
            if ((HotFix_Common.ArenaProxy)this.RetrieveProxy("ArenaProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.ArenaProxy());

                HotFix_Common.ArenaProxy me = (HotFix_Common.ArenaProxy)this.RetrieveProxy("ArenaProxy");
            }

            this.RegisterMediator(new ArenaRecordMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("ArenaRecordMediator");
        }
    }
}
