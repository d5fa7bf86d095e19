/*
 * Registers a help mediator built on the given canvas and unregisters it by NAME in OnRemove;
 * OnUpdate is empty, so the mediator gets no per-frame calls from here.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
namespace HotFix_View
{
    public class BattleHelpFacade : Facade
    {
        public BattleHelpMediator mediator;
        public BattleHelpFacade(GameObject canvas)
            : base()
        {
            mediator = new BattleHelpMediator(canvas);
            RegisterMediator(mediator);
        }
        public void OnRemove()
        {
            RemoveMediator(BattleHelpMediator.NAME);
        }

        public void OnUpdate()
        {
            
        }
    }
}
