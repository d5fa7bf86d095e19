/*
 * Builds a room screen by registering the room mediator and a TopInfoMediator on one canvas,
 * making sure RoleProxy and TroopProxy exist, and then asking the troop proxy for troop data.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
namespace HotFix_View
{
    public class RoomFacade : Facade
    {
        public RoomMediator m { get; set; }
        public RoomFacade(GameObject canvas)
            : base()
        {
            m = new RoomMediator(canvas);
            RegisterMediator(m);
            RegisterMediator(new TopInfoMediator(canvas, TopInfoMediator.NAME));
            var role_proxy = (RoleProxy)RetrieveProxy(RoleProxy.NAME);
            if (role_proxy == null)
            {
                RegisterProxy(new RoleProxy());
            }
            var troop_proxy = (TroopProxy)RetrieveProxy(TroopProxy.NAME);
            // A proxy is created only when absent, so an instance that is already registered is
            // reused along with its state.
            if (troop_proxy == null)
            {
                RegisterProxy(new TroopProxy());
                // Fetching it again makes GetTroop below run on the registered instance.
                troop_proxy = (TroopProxy)RetrieveProxy(TroopProxy.NAME);
            }
            troop_proxy.GetTroop();
        }
        /// <summary>
        /// Only the two mediators are removed here; both proxies stay registered.
        /// </summary>
        public void OnRemove()
        {
            RemoveMediator(RoomMediator.NAME);
            RemoveMediator(TopInfoMediator.NAME);
        }
        public void OnUpdate()
        {
            if (m != null)
            {
                m.update();
            }
        }
    }
}
