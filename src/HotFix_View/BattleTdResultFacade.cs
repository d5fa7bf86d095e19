/*
 * Registers a result-screen mediator for the canvas, forwards OnUpdate to its Update while the
 * public field is non-null, and unregisters it by NAME in OnRemove.
 */
using HotFix_Common;
using PureMVC.Patterns;
using UnityEngine;
namespace HotFix_View
{
    public class BattleTdResultFacade : Facade
    {
        public BattleTdResultMediator mediator;
        public BattleTdResultFacade(GameObject canvas) : base()
        {
            mediator = new BattleTdResultMediator(canvas);
            RegisterMediator(mediator);
        }
        public void OnRemove()
        {
            RemoveMediator(BattleTdResultMediator.NAME);
        }
        public void OnUpdate()
        {
            if(mediator != null)
                mediator.Update();
        }
    }
}
