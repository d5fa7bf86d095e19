/*
 * Registers CardMakeMediator for the canvas and unregisters it under the same name in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CardMakeFacade : Facade
    {
        public CardMakeFacade(GameObject canvas)
        {
            this.RegisterMediator(new CardMakeMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("CardMakeMediator");
        }
    }
}
