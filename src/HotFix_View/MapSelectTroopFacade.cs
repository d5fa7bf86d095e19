/*
 * Wraps a troop-selection mediator in a facade, handing it the canvas, an untyped payload and a
 * close callback, then forwards OnUpdate to its Update and unregisters it by NAME in OnRemove.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;
using HotFix_Common;
using System;
namespace HotFix_View
{
    public class MapSelectTroopFacade : Facade
    {
        public MapSelectTroopMediator m { get; set; }
        public MapSelectTroopFacade(GameObject canvas, object obj, Action<object> onClose)
        {
            m = new MapSelectTroopMediator(canvas, obj, onClose);
            RegisterMediator(m);
        }
        public void OnRemove()
        {
            RemoveMediator(MapSelectTroopMediator.NAME);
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
