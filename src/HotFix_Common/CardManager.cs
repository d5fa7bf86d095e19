using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>The card table (Json/basic_card.json), loaded once and looked up by id.</summary>
    public class CardManager : BasicTable<CardManager, CardBase>
    {
        protected override string Path { get { return "Json/basic_card.json"; } }

        protected override CardBase Entry(JObject row)
        {
            return new CardBase(row);
        }

        /// <summary>The entry with this id; null when there is none.</summary>
        public CardBase getCardById(int id)
        {
            return list.Find(x => x.cardId == id);
        }
    }
}
