/*
 * Registers RealmMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class RealmFacade : Facade
    {

        public RealmFacade(GameObject canvas)
        {
            this.RegisterMediator(new RealmMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("RealmMediator");
        }
    }
}
