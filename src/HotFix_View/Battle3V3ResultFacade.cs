/*
 * Registers the 3v3 battle result mediator on the given canvas and unregisters it by name when
 * OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class Battle3V3ResultFacade : Facade
    {
        public Battle3V3ResultFacade(GameObject canvas)
        {
            this.RegisterMediator(new Battle3V3ResultMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("Battle3V3ResultMediator");
        }
    }
}
