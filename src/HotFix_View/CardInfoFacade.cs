/*
 * Registers CardInfoMediator for the canvas and unregisters it under the same name in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CardInfoFacade : Facade
    {
        public CardInfoFacade(GameObject canvas)
        {
            this.RegisterMediator(new CardInfoMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("CardInfoMediator");
        }
    }
}
