/*
 * Registers CreateRoleMediator for the canvas and unregisters it under the same name in OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CreateRoleFacade : Facade
    {
        public CreateRoleFacade(GameObject canvas)
        {
            this.RegisterMediator(new CreateRoleMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("CreateRoleMediator");
        }
    }
}
