/*
 * Opens the friend view. It looks up FriendProxy by name and registers a new one only if absent,
 * registers FriendMediator on the canvas, then calls getInfo on the proxy.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class FriendFacade : Facade
    {
        public FriendFacade(GameObject canvas)
        {
            HotFix_Common.FriendProxy friendProxy = this.RetrieveProxy("FriendProxy") as HotFix_Common.FriendProxy;
            if (friendProxy == null)
            {
                this.RegisterProxy(new HotFix_Common.FriendProxy());
                friendProxy = this.RetrieveProxy("FriendProxy") as HotFix_Common.FriendProxy;
            }
            
            this.RegisterMediator(new FriendMediator(canvas));
            // Called on each construction, after the mediator is already in place.
            friendProxy.getInfo();
        }

        public void OnRemove()
        {
            this.RemoveMediator("FriendMediator");
        }
    }
}
