/*
 * Registers TipsMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class TipsFacade : Facade
    {
        public TipsFacade(GameObject canvas)
        {
            this.RegisterMediator(new TipsMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("TipsMediator");
        }
    }
}
