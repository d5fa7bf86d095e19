/*
 * Registers ShopItemMediator on the given canvas; OnRemove calls RemoveMediator with a fixed name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class ShopItemFacade : Facade
    {
        public ShopItemFacade(GameObject canvas)
        {
            this.RegisterMediator(new ShopItemMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("ShopInfoMediator");
        }
    }
}
