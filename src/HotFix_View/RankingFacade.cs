using PureMVC.Patterns;
using UnityEngine;

namespace HotFix_View
{
    /// <summary>
    /// The adventure ranking panel (prefab "rankingPnl"): registers only RankingMediator, which
    /// OnRemove unregisters by name.
    /// </summary>
    public class RankingFacade : Facade
    {
        public RankingFacade(GameObject canvas)
        {
            this.RegisterMediator(new RankingMediator(canvas));
        }

        public void OnRemove()
        {
            this.RemoveMediator(RankingMediator.NAME);
        }
    }
}
