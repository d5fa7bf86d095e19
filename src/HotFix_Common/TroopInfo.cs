/*
 * Describes troop formations: a troop with an id, a name, a race and a list of slots, each slot
 * holding a card id and an amount.
 */
using System.Collections.Generic;

namespace HotFix_Common
{
    public class TroopDetail
    { //带兵信息
        public int Troop_id { set; get; }
        public int Card_id { set; get; }
        public int Amount { set; get; }

        //加这个参数是为了保证卡牌信息请求的频率不会太高
        //每次都先从阵型中查找，如果没有找到就从 卡牌库中要
        //详情他见 TroopProxy.cs GetTroopDetail()方法
        public Card card_ { set; get; }
        public TroopDetail() { }

        public TroopDetail(int troop_id, int card_id, int amount)
        {
            Troop_id = troop_id;
            Card_id = card_id;
            Amount = amount;
        }
    }
    public class TroopInfo
    {
        public List<TroopDetail> Troop_list { set; get; }
        public int Troop_id { set; get; }
        public string Troop_name { set; get; }
        public RaceType Troop_race { set; get; }    //队伍精灵的种族<成为队伍的一个重要属性 针对性buff>
        public TroopInfo() { }
        /// <summary>
        /// The int race is cast straight to RaceType without a range check. The list is stored as
        /// given, not copied.
        /// </summary>
        public TroopInfo(int troop_id, int troop_race, List<TroopDetail> list, string name)
        {
            Troop_id = troop_id;
            Troop_list = list;
            Troop_race = (RaceType)troop_race;
            Troop_name = name;
        }
    }
}
