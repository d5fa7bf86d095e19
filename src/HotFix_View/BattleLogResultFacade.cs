/*
 * Registers BattleLogResultMediator on the given canvas and unregisters it by name when OnRemove
 * is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleLogResultFacade : Facade
    {
        public BattleLogResultFacade(GameObject canvas)
        {
            this.RegisterMediator(new BattleLogResultMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleLogResultMediator");
        }
    }
}
