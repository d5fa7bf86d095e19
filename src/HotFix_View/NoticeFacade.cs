/*
 * Registers NoticeMediator on the given canvas and unregisters it by name when OnRemove is called.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    public class NoticeFacade : Facade
    {
        public NoticeFacade(GameObject canvas)
        {
            this.RegisterMediator(new NoticeMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("NoticeMediator");
        }
    }
}
