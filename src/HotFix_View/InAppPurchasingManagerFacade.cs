/*
 * Internal facade that builds a purchasing mediator with no canvas, registers it, forwards
 * OnUpdate to its OnUpdate while m is non-null, and unregisters it by NAME in OnRemove.
 */
using HotFix_Common;
using PureMVC.Patterns;

namespace HotFix_View
{
    class InAppPurchasingManagerFacade : Facade
    {
        public InAppPurchasingManagerMediator m { get; set; }
        public InAppPurchasingManagerFacade()
            : base()
        {
            m = new InAppPurchasingManagerMediator();
            RegisterMediator(m);
        }
        public void OnRemove()
        {
            RemoveMediator(InAppPurchasingManagerMediator.NAME);
        }
        public void OnUpdate()
        {
            if (m != null)
            {
                m.OnUpdate();
            }
        }
    }
}
