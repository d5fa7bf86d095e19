/*
 * Represents a card the player holds, with its id, level and count. When built from values, it
 * looks up its card and unit base data from the managers. CardShowTips checks that data against an
 * upgrade cost table to decide whether to flag the card.
 */
using AMF;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace HotFix_Common
{
    public class Card
    {
       
        public int Card_id { get; set; }
      
        public int Level { get; set; }

        public int Amount { get; set; }

        public object _data { get; set; }

        public CardBase _base { get; set; }

        public UnitBase _unit_basc { get; set; }
        public bool bHave { get; set; }
        public int inTroopAmount { get; set; }
        public Card()
        {
            bHave = false;
            inTroopAmount=0;
        }

        /// <summary>A level-0 card, as a reward gives it.</summary>
        public Card(int id, int Amount) : this(0, Amount, id)
        {
        }

        public Card(int level, int amount,int card_id)
        {
            Card_id = card_id;
            Level = level;
            Amount = amount;
            _base =  CardManager.Instance.getCardById(Card_id);
            _unit_basc = UnitManager.Instance.getUnitBaseById(Card_id);
        }

        /// <summary>
        /// A tip shows only for a card placed in a troop, below its last level, whose next upgrade
        /// Stone can pay. The table is indexed by energy minus 1 and then by current level: energy
        /// 3 at level 2 reads card_level_req_list[2][2] and compares its money with Stone. _base
        /// must be set, which the parameterless constructor does not do.
        /// </summary>
        public bool CardShowTips(JArray card_level_req_list, int Stone)
        {
            bool showTips = false;
            if (inTroopAmount > 0)
            {
                if (Level < _base.cardLevelList.Count)
                {
                    int k = _base.cardEnergy - 1;
                    JObject levelInfo = (card_level_req_list[k] as JArray)[Level] as JObject;
                    int stoneReq = levelInfo.Value<int>("money");
                    if (Stone >= stoneReq)
                        showTips = true;
                }
            }
            return showTips;
        }
    }
}
