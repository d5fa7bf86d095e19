/*
 * Creates and registers a loading-screen mediator for the canvas, forwards OnUpdate to its Update,
 * and unregisters it in OnRemove.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
namespace HotFix_View
{
    public class Battle2V2LoadFacade : Facade
    {
        private Battle2V2LoadMediator mediator;
        public Battle2V2LoadFacade(GameObject canvas)
            : base()
        {
            mediator = new Battle2V2LoadMediator(canvas);
            RegisterMediator(mediator);
        }
        public void OnRemove()
        {
            // This literal must equal the mediator's registered name, or nothing is removed.
            RemoveMediator("Battle2V2LoadMediator");
        }
        public void OnUpdate()
        {
            mediator.Update();
        }
    }
}
