/*
 * Registers BattleLoadMediator on the canvas and keeps it in a public field, so OnUpdate can
 * forward to its Update; OnRemove removes it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleLoadFacade : Facade
    {

        public BattleLoadMediator mediator;
        public BattleLoadFacade(GameObject canvas)
        {
            mediator = new BattleLoadMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleLoadMediator");
        }

        public void OnUpdate()
        {
            mediator.Update();
        }
    }
}
