/*
 * Wraps one help mediator in a PureMVC facade, passing the canvas, an untyped payload and a close
 * callback straight through, and unregisters it by NAME in OnRemove.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
using System;
namespace HotFix_View
{
    public class AdventureCardHelpFacade : Facade
    {
        public AdventureCardHelpMediator m { get; set; }
        public AdventureCardHelpFacade(GameObject canvas, object obj, Action<object> onClose)
        {
            m = new AdventureCardHelpMediator(canvas, obj, onClose);
            RegisterMediator(m);
        }
        public void OnRemove()
        {
            RemoveMediator(AdventureCardHelpMediator.NAME);
        }
        /// <summary>
        /// Empty, so this facade drives no per-frame work.
        /// </summary>
        public void OnUpdate()
        {

        }
    }
}
