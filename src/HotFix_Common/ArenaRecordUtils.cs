using UnityEngine;
using PureMVC.Patterns;

namespace HotFix_Common
{
    /// <summary>
    /// Opens a player's arena record popup (the PlayerArenaRecordView prefab) over a screen. The
    /// popup's mediator reads the player from D_GUID.
    /// </summary>
    public class ArenaRecordUtils
    {
        public static readonly ArenaRecordUtils Instance = new ArenaRecordUtils();

        /// <summary>The GUID of the player whose record is shown.</summary>
        public int D_GUID { get; private set; }

        GameObject view;

        public void Show(Transform parent, int guid)
        {
            D_GUID = guid;
            SimpleLoader.InstantiateGameObjectAsync(ABManager.UiMainScenes, "PlayerArenaRecordView", (go) =>
            {
                // The screen may have closed while the popup loaded.
                if (parent == null)
                {
                    Object.Destroy(go);
                    return;
                }
                // Only one record popup is open at a time.
                if (Facade.Instance.HasMediator(HotFix_View.PlayerArenaRecordMediator.NAME))
                {
                    Facade.Instance.RemoveMediator(HotFix_View.PlayerArenaRecordMediator.NAME);
                    if (view != null)
                    {
                        Object.Destroy(view);
                    }
                }
                view = go;
                go.transform.SetParent(parent, false);
                Facade.Instance.RegisterMediator(new HotFix_View.PlayerArenaRecordMediator(go));
            });
        }
    }
}
