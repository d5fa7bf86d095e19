/*
 * Drives the 3v3 battle loading view: the constructor registers Battle3V3LoadMediator, OnUpdate
 * forwards each call to its Update, and OnRemove unregisters it by name.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class Battle3V3LoadFacade : Facade
    {
        private Battle3V3LoadMediator mediator;
        public Battle3V3LoadFacade(GameObject canvas)
        {
            mediator = new Battle3V3LoadMediator(canvas);
            this.RegisterMediator(mediator);
        }

        public void OnRemove()
        {
            this.RemoveMediator("Battle3V3LoadMediator");
        }

        public void OnUpdate()
        {
            mediator.Update();
        }
    }
}
