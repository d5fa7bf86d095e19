/*
 * Registers BattleWinMediator for the canvas and unregisters it under the same name in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleWinFacade : Facade
    {
        public BattleWinFacade(GameObject canvas)
        {
            this.RegisterMediator(new BattleWinMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleWinMediator");
        }
    }
}
