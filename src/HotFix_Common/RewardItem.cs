using System;

namespace HotFix_Common
{
    /// <summary>The kind of a reward entry, its first number.</summary>
    public enum RewardType
    {
        /// <summary>A card; the id is the card's id and the amount how many copies.</summary>
        card = 1,
        /// <summary>A role property; the id is a RewardOtherType (1 gold, 2 stone, 3 money).</summary>
        ROLE_PROPERTY = 3,
        /// <summary>The name the battle rewards use for ROLE_PROPERTY.</summary>
        other = ROLE_PROPERTY,
        /// <summary>Diamonds; the id is not used.</summary>
        DIAMOND = 4
    }

    /// <summary>
    /// One reward entry as the tables and the server write it: "type id amount", separated by
    /// spaces, e.g. "3 1 200" for 200 gold or "1 101 2" for two copies of card 101. Lists of
    /// entries are separated by commas and split by the caller.
    /// </summary>
    public class RewardItem
    {
        public RewardType type;
        public int id;
        public int Amount;

        /// <summary>Throws FormatException when the entry has fewer than three numbers.</summary>
        public RewardItem(string entry)
        {
            string[] fields = entry.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 3)
            {
                throw new FormatException("Reward entry \"" + entry + "\" is not \"type id amount\"");
            }
            type = (RewardType)int.Parse(fields[0]);
            id = int.Parse(fields[1]);
            Amount = int.Parse(fields[2]);
        }

        /// <summary>The sprite's name in the items atlas: a card by its id, gold, stone, money and diamonds by their icons.</summary>
        public string icon
        {
            get
            {
                switch (type)
                {
                    case RewardType.card:
                        return id.ToString();
                    case RewardType.ROLE_PROPERTY:
                        switch (id)
                        {
                            case 1:
                                return "Icon_Gold";
                            case 2:
                                return "Icon_Stone";
                            case 3:
                                return "Icon_Money";
                        }
                        break;
                    case RewardType.DIAMOND:
                        return "Icon_Money";
                }
                return id.ToString();
            }
        }

        /// <summary>The frame sprite in the UI atlas: frame_1 for a card, frame_2 for the rest.</summary>
        public string frame
        {
            get { return type == RewardType.card ? "frame_1" : "frame_2"; }
        }

        /// <summary>What the reward is, in the current locale: the card's name, or the property's.</summary>
        public string desc
        {
            get
            {
                switch (type)
                {
                    case RewardType.card:
                        CardBase card = CardManager.Instance.getCardById(id);
                        return card != null ? card.cardName : "";
                    case RewardType.ROLE_PROPERTY:
                        switch (id)
                        {
                            case 1:
                                return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Gold");
                            case 2:
                                return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Stone");
                            case 3:
                                return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money");
                        }
                        break;
                    case RewardType.DIAMOND:
                        return LocaleManager.GetStringById(LocaleManager.SYSTEM, "SystemText", "Money");
                }
                return "";
            }
        }
    }
}
