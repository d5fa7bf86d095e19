/*
 * Registers CertificationMediator for the canvas and unregisters it under the same name in
 * OnRemove.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class CertificationFacade : Facade
    {
        public CertificationFacade(GameObject canvas)
        {
            this.RegisterMediator(new CertificationMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("CertificationMediator");
        }
    }
}
