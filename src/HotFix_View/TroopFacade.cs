/*
 * Opens the troop view. It makes sure a TroopProxy is registered and a CardProxy holds a card
 * list, then registers TroopMediator, exposed as m; OnUpdate forwards to its update and OnRemove
 * unregisters it by name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class TroopFacade : Facade
    {
        public TroopMediator m { get; set; }
        public TroopFacade(GameObject canvas)
        {

            if ((HotFix_Common.TroopProxy)this.RetrieveProxy("TroopProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.TroopProxy());

                HotFix_Common.TroopProxy tProxy = (HotFix_Common.TroopProxy)this.RetrieveProxy("TroopProxy");
            }

            HotFix_Common.CardProxy cardProxy = this.RetrieveProxy("CardProxy") as HotFix_Common.CardProxy;
            if (cardProxy == null)
            {
                this.RegisterProxy(new HotFix_Common.CardProxy());
                cardProxy = this.RetrieveProxy("CardProxy") as HotFix_Common.CardProxy;
                // A freshly registered CardProxy always fetches its list.
                cardProxy.getList();
            }
            else
            {
                // An existing proxy refetches only when the list is null or has Count 0; a
                // non-empty list is kept as is, and info must be non-null.
                if (cardProxy.info.Card_list == null || cardProxy.info.Card_list.Count == 0)
                {
                    cardProxy.getList();
                }
            }
            m = new TroopMediator(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("TroopMediator");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                m.update();
            }
        }
    }
}
