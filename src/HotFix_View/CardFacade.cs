/*
 * Opens the card list view, making sure a CardProxy exists and holds cards before CardView is
 * registered; OnRemove unregisters CardView.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CardFacade : Facade
    {
        public CardFacade(GameObject canvas)
        {
            HotFix_Common.CardProxy cardProxy = this.RetrieveProxy("CardProxy") as HotFix_Common.CardProxy;
            if (cardProxy == null)
            {
                this.RegisterProxy(new HotFix_Common.CardProxy());
                cardProxy = this.RetrieveProxy("CardProxy") as HotFix_Common.CardProxy;
                cardProxy.getList();
            } else {
                // An existing proxy is asked to reload when its list is null or empty, for example
                // Count 0; its info must be non-null here.
                if (cardProxy.info.Card_list == null || cardProxy.info.Card_list.Count == 0)
                {
                    cardProxy.getList();
                }
            }
            this.RegisterMediator(new CardView(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("CardView");
        }
    }
}
