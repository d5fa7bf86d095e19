using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    /// <summary>
    /// The debug launcher's scene ("DebugScene"): registers only DebugMediator, which OnRemove
    /// unregisters by name.
    /// </summary>
    public class DebugFacade : Facade
    {
        public DebugFacade(GameObject canvas)
        {
            this.RegisterMediator(new DebugMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator("DebugMediator");
        }
    }
}
