/*
 * Registers a novice-quest mediator for the canvas, calls its lower-case update on each OnUpdate
 * while m is non-null, and unregisters it by NAME in OnRemove.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;

namespace HotFix_View
{
    public class NoviceQuestFacade : Facade
    {
        public NoviceQuestMediator m { get; set; }
        public NoviceQuestFacade(GameObject canvas)
        {
            m = new NoviceQuestMediator(canvas);
            RegisterMediator(m);
        }
        public void OnRemove()
        {
            RemoveMediator(NoviceQuestMediator.NAME);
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
