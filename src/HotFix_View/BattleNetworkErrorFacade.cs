/*
 * Registers BattleNetworkErrorMediator on the canvas, forwards OnUpdate calls to its OnUpdate, and
 * unregisters it by name in OnRemove. The private field is set only in the constructor.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleNetworkErrorFacade : Facade
    {
        private BattleNetworkErrorMediator mediator;
        public BattleNetworkErrorFacade(GameObject canvas)
        {
            mediator = new BattleNetworkErrorMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleNetworkErrorMediator");
        }

        public void OnUpdate()
        {
            mediator.OnUpdate();
        }
    }
}
