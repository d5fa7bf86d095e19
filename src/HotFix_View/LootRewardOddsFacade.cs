/*
 * Registers a loot-odds mediator for the canvas but keeps no reference to it, so OnRemove can
 * reach it only by NAME.
 */
using Net.Protocol;
using UnityEngine;
using PureMVC.Patterns;

namespace HotFix_View
{
    public class LootRewardOddsFacade : Facade
    {
        public LootRewardOddsFacade(GameObject canvas)
        {
            RegisterMediator(new LootRewardOddsMediator(canvas));
        }
        public void OnRemove()
        {
            RemoveMediator(LootRewardOddsMediator.NAME);
        }
    }
}
