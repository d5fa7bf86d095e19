/*
 * Opens the quest view. A QuestProxy is registered only if none exists, then QuestView is created,
 * kept in a private field and registered as a mediator. OnUpdate forwards to its Update, and
 * OnRemove unregisters it by name.
 */
using HotFix_Common;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class QuestFacade : Facade
    {
        private QuestView m;
        public QuestFacade(GameObject canvas)
        {
            if ((HotFix_Common.QuestProxy)this.RetrieveProxy("QuestProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.QuestProxy());

                HotFix_Common.QuestProxy qp = (HotFix_Common.QuestProxy)this.RetrieveProxy("QuestProxy");
            }
            m = new QuestView(canvas);
            this.RegisterMediator(m);
        }

        public void OnRemove()
        {
            this.RemoveMediator("QuestView");
        }

        public void OnUpdate()
        {
            if(m != null)
            {
                m.Update();
            }
        }
    }
}
