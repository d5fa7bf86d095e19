/*
 * Drives the 1v1 battle loading view: the constructor registers Battle1V1LoadMediator, OnUpdate
 * forwards each call to its Update, and OnRemove unregisters it by name.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class Battle1V1LoadFacade : Facade
    {
        private Battle1V1LoadMediator mediator;
        public Battle1V1LoadFacade(GameObject canvas)
        {
            mediator = new Battle1V1LoadMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("Battle1V1LoadMediator");
        }

        public void OnUpdate()
        {
            mediator.Update();
        }
    }
}
