/*
 * Registers a multiplayer mediator on the canvas and exposes it in the public field m; OnUpdate
 * forwards to its Update while m is non-null, and OnRemove unregisters it.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
namespace HotFix_View
{
    public class MultiplayerFacade : Facade
    {
        public MultiplayerMediator m;
        public MultiplayerFacade(GameObject canvas)
            : base()
        {
            m = new MultiplayerMediator(canvas);
            RegisterMediator(m);
        }
        public void OnRemove()
        {
            RemoveMediator(MultiplayerMediator.NAME);
        }
        public void OnUpdate()
        {
            if (m != null)
            {
                m.Update();
            }
        }
    }
}
