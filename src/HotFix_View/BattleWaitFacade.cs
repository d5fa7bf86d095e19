/*
 * Wraps BattleWaitMediator: it is registered on construction, ticked through OnUpdate and removed
 * by name in OnRemove. The field is public, so OnUpdate checks it for null before forwarding.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class BattleWaitFacade : Facade
    {

        public BattleWaitMediator mediator;
        public BattleWaitFacade(GameObject canvas)
        {
            mediator = new BattleWaitMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("BattleWaitMediator");
        }

        public void OnUpdate()
        {
            if (mediator != null)
            {
                mediator.Update();
            }
        }
    }
}
