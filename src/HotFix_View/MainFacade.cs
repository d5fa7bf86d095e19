/*
 * Builds the main screen. It makes sure a RoleProxy exists, registers a top-info mediator and
 * MainMediator on the canvas, and resets the ActivityType preference; OnUpdate ticks MainMediator
 * and OnRemove drops both mediators.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class MainFacade : Facade
    {
        public MainMediator m { get; set; }

        public MainFacade(GameObject canvas)
        {
            if ((HotFix_Common.RoleProxy)this.RetrieveProxy("RoleProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RoleProxy());
            }

            this.RegisterMediator(new TopInfoMediator(canvas, "TopInfoMediator"));

            m = new MainMediator(canvas);
            this.RegisterMediator(m);

            // Written as the string "0" on every construction and persisted through PlayerPrefs.
            PlayerPrefs.SetString("ActivityType", "0");
        }

        public void OnRemove()
        {
            this.RemoveMediator("MainMediator");
            this.RemoveMediator("TopInfoMediator");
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
