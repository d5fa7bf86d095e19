/*
 * Registers the adventure-map mediator and a TopInfoMediator on one canvas, removes both by name
 * in OnRemove, and forwards each OnUpdate to the map mediator's update.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
namespace HotFix_View
{
    public class AdventureMapFacade : Facade
    {
        public AdventureMapMediator m { get; set; }
        public AdventureMapFacade(GameObject canvas)
            : base()
        {
            m = new AdventureMapMediator(canvas);
            RegisterMediator(m);
            RegisterMediator(new TopInfoMediator(canvas, TopInfoMediator.NAME));
        }
        public void OnRemove()
        {
            RemoveMediator(AdventureMapMediator.NAME);
            RemoveMediator(TopInfoMediator.NAME);
        }

        public void OnUpdate()
        {
            // The public setter lets m be cleared, so this guard keeps OnUpdate from throwing
            // afterwards.
            if (m != null)
            {
                m.update();
            }
        }
    }
}
