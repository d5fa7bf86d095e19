using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
    /// <summary>A card's race; the three "none" names are one value, a card for every race.</summary>
    public enum RaceType
    {
        _Null = 0,
        undefined = 0,
        Race_None = 0,
        Race_Human = 1,
        Race_Orc = 2,
        Race_Undead = 3,
        Race_Elf = 4,
        RaceType_Random = 5,
        RealPlayer = 6
    }

    /// <summary>A card's kind; card types start at 1.</summary>
    public enum CardType
    {
        Unit = 1,
        Building = 2,
        Skill = 3,
        CARDHERO = 4
    }

    /// <summary>
    /// A card's basic configuration, one entry of basic_card.json. Its name and description come
    /// from the locale tables by id.
    /// </summary>
    public class CardBase
    {
        public JObject Base;
        public int cardId { set; get; }
        public int cardEnergy { set; get; }
        public RaceType cardRace { set; get; }
        public CardType cardType { set; get; }
        public int cardColor { set; get; }
        public bool cardInList { set; get; }
        /// <summary>The card's upgrade levels, from level 1.</summary>
        public List<CardLevel> cardLevelList { set; get; }
        /// <summary>The battle preview the card info screen plays for the card.</summary>
        public string BattleView { set; get; }

        public string cardName
        {
            get { return GetName(); }
        }

        public string cardDescription
        {
            get { return LocaleManager.GetStringById(LocaleManager.SYSTEM, "CardDesc", cardId.ToString()); }
        }

        public CardBase(JObject data)
        {
            Base = data;
            cardId = int.Parse(data["id"].ToString());
            cardEnergy = int.Parse(data["energy"].ToString());
            cardRace = (RaceType)int.Parse(data["race"].ToString());
            cardType = (CardType)int.Parse(data["type"].ToString());
            cardColor = int.Parse(data["color"].ToString());
            cardInList = int.Parse(data["in_list"].ToString()) == 1;
            cardLevelList = new List<CardLevel>();
            JArray levels = data["levels"] as JArray ?? new JArray();
            for (int i = 0; i < levels.Count; i++)
            {
                cardLevelList.Add(new CardLevel(cardId, i + 1, levels[i] as JObject));
            }
            BattleView = data.Value<string>("battle_view") ?? "";
        }

        public string GetName()
        {
            return LocaleManager.GetStringById(LocaleManager.SYSTEM, "CardName", cardId.ToString());
        }
    }

    /// <summary>The unit a card puts on the field, one entry of basic_unit.json.</summary>
    public class UnitBase
    {
        public JObject Base;
        public int unitId { set; get; }
        public int unitHp { set; get; }
        public float unitAtkSpeed { set; get; }
        public string unitAtkDescription { set; get; }
        public int unitAtkDistance { set; get; }

        public string AtkDistanceDescription
        {
            get { return LocaleManager.GetStringById(LocaleManager.SYSTEM, "AtkDistance", unitAtkDistance.ToString()); }
        }

        public UnitBase(JObject data)
        {
            Base = data;
            unitId = int.Parse(data["id"].ToString());
            unitHp = int.Parse(data["hp"].ToString());
            unitAtkSpeed = float.Parse(data["atk_speed"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            unitAtkDescription = data["atk"].ToString();
            unitAtkDistance = int.Parse(data["atk_distance"].ToString());
        }
    }
}
