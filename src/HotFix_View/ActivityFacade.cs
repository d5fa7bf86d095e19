/*
 * Builds the activity screen's facade on one canvas. The constructor registers an ActivityMediator
 * and a TopInfoMediator, and OnRemove unregisters both. OnUpdate passes the per-frame tick on to
 * the activity mediator only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HotFix_Common;
using PureMVC.Patterns;

namespace HotFix_View
{
    public class ActivityFacade : Facade
    {
        private TopInfoMediator topInfo;
        public ActivityMediator m { get; set; }
        public ActivityFacade(GameObject canvas)
        {
            m = new ActivityMediator(canvas);
            RegisterMediator(m);

            topInfo = new TopInfoMediator(canvas, "ActivityTopInfo");
            RegisterMediator(topInfo);
        }
        public void OnRemove()
        {
            RemoveMediator(ActivityMediator.NAME);
            RemoveMediator(topInfo.name);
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
