/*
 * Registers BattleLoseMediator for the canvas and unregisters it under the same name in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleLoseFacade : Facade
    {
        public BattleLoseFacade(GameObject canvas)
        {
            this.RegisterMediator(new BattleLoseMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleLoseMediator");
        }
    }
}
