using System.Collections.Generic;
using AMF;

namespace HotFix_Common
{
    /// <summary>One card the player picked for a select-troop map: a copy of the card at its level.</summary>
    public class MapSelectCard
    {
        public int CardId;
        public int Level;
    }

    /// <summary>
    /// The card picks of a select-troop adventure map: the rounds the server offers (set from
    /// adventure_map.getMapInfo) and the cards picked so far, which the battle takes as the deck.
    /// </summary>
    public class MapSelectCardsUtils
    {
        public static readonly MapSelectCardsUtils Instance = new MapSelectCardsUtils();

        /// <summary>The map the rounds belong to.</summary>
        public int MapId;
        /// <summary>The hero card the picked troop plays with.</summary>
        public int BossId;
        /// <summary>One entry a round: a List of the two cards offered (AMFObject with card_id, amount, card_level).</summary>
        public List<object> List = new List<object>();
        public List<MapSelectCard> ListSelectCard = new List<MapSelectCard>();

        /// <summary>
        /// select_cards holds the offers as flat pairs: entries 0 and 1 are round 1, 2 and 3 round 2,
        /// and so on. The rounds replace the earlier map's; a missing list gives no rounds.
        /// </summary>
        public void SetData(int mapId, int bossId, object[] select_cards)
        {
            MapId = mapId;
            BossId = bossId;
            List = new List<object>();
            if (select_cards == null)
            {
                return;
            }
            for (int i = 0; i + 1 < select_cards.Length; i += 2)
            {
                List<object> round = new List<object>();
                round.Add(select_cards[i] as AMFObject);
                round.Add(select_cards[i + 1] as AMFObject);
                List.Add(round);
            }
        }
    }
}
