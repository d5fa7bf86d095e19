/*
 * Registers LoadingGameMediator on the canvas and keeps it in the public field m; OnUpdate calls
 * its update only while m is non-null, and OnRemove unregisters it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class LoadingGameFacade : Facade
    {
        public LoadingGameMediator m;
        public LoadingGameFacade(GameObject canvas)
        {
            m = new LoadingGameMediator(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("LoadingGameMediator");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                m.update();
            }
        }
    }
}
