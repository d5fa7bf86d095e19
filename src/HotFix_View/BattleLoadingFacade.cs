/*
 * Registers BattleLoadingMediator for the canvas and unregisters it under the same name in
 * OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleLoadingFacade : Facade
    {
        public BattleLoadingFacade(GameObject canvas)
        {
            this.RegisterMediator(new BattleLoadingMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleLoadingMediator");
        }
    }
}
