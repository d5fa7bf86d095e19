/*
 * Opens the player info view. It makes sure a RoleProxy exists, registers PlayerInfoMediator and a
 * top-info mediator created with "PlayerInfoTopInfo", and removes both in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class PlayerInfoFacade : Facade
    {
        private TopInfoMediator TopInfo;
        public PlayerInfoFacade(GameObject canvas)
        {
            if ((HotFix_Common.RoleProxy)this.RetrieveProxy("RoleProxy") == null)
            {
                this.RegisterProxy(new HotFix_Common.RoleProxy());
            }

            this.RegisterMediator(new PlayerInfoMediator(canvas));

            TopInfo = new TopInfoMediator(canvas, "PlayerInfoTopInfo");
            this.RegisterMediator(TopInfo);
        }

        public void OnRemove()
        {
            this.RemoveMediator("PlayerInfoMediator");
            // Removal uses the kept instance's name instead of a literal string.
            this.RemoveMediator(TopInfo.name);
        }
    }
}
