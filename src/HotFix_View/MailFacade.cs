/*
 * Registers MailMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class MailFacade : Facade
    {
        public MailFacade(GameObject canvas)
        {
            this.RegisterMediator(new MailMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("MailMediator");
        }
    }
}
