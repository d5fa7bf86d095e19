using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>
    /// One upgrade level of a card (an entry of "levels" in basic_card.json). Its perk text comes
    /// from the locale sheet CardLevelDesc by "cardId_level", so it follows the locale.
    /// </summary>
    public class CardLevel
    {
        public JObject Base;
        public int cardId { get; set; }
        /// <summary>The level this entry reaches, from 1.</summary>
        public int level { get; set; }

        public string desc
        {
            get { return LocaleManager.GetStringById(LocaleManager.SYSTEM, "CardLevelDesc", cardId + "_" + level); }
        }

        public CardLevel(int card_id, int level, JObject data)
        {
            Base = data;
            cardId = card_id;
            this.level = level;
        }

        public string Desc()
        {
            return desc;
        }
    }
}
