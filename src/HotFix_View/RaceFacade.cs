/*
 * Opens the race view. It makes sure a RaceProxy exists, registers RaceMediator and a top-info
 * mediator, ticks RaceMediator from OnUpdate, and removes both mediators in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class RaceFacade : Facade
    {
        private RaceMediator m;
        public RaceFacade(GameObject canvas)
        {
            if ((HotFix_Common.RaceProxy)this.RetrieveProxy("RaceProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RaceProxy());

                HotFix_Common.RaceProxy qp = (HotFix_Common.RaceProxy)this.RetrieveProxy("RaceProxy");
            }
            m = new RaceMediator(canvas);
            this.RegisterMediator(m);

            this.RegisterMediator(new TopInfoMediator(canvas, "RaceTopInfo"));
        }

        public void OnRemove()
        {
            this.RemoveMediator("RaceMediator");
            // This literal has to match the name passed to TopInfoMediator in the constructor,
            // since no reference to that instance is kept.
            this.RemoveMediator("RaceTopInfo");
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
