using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;

namespace HotFix_View
{
    /// <summary>
    /// The private chat with a friend ("PrivateChatScene"), opened from the friends list, which
    /// sends OPEN_FRIEND_CHAT with the friend once the scene is in.
    /// </summary>
    public class PrivateChatFacade : Facade
    {
        public PrivateChatFacade(GameObject canvas)
        {
            // Register the proxy only when absent, so an existing one and its state are reused.
            if (RetrieveProxy(ChatroomProxy.NAME) == null)
            {
                RegisterProxy(new ChatroomProxy());
            }
            RegisterMediator(new PrivateChatMediator(canvas));
        }

        public void OnRemove()
        {
            RemoveMediator(PrivateChatMediator.NAME);
        }
    }
}
