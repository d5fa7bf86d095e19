/*
 * Registers GetItemMediator on the given canvas and unregisters it by name when OnRemove is
 * called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class GetItemFacade : Facade
    {
        public GetItemFacade(GameObject canvas)
        {
            this.RegisterMediator(new GetItemMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("GetItemMediator");
        }
    }
}
