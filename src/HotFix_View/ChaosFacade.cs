/*
 * Registers ChaosMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ChaosFacade : Facade
    {
        public ChaosFacade(GameObject canvas)
        {
            this.RegisterMediator(new ChaosMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("ChaosMediator");
        }
    }
}
