/*
 * Keeps a player's cards as one Card entry per id and edits that list in place. Lookups scan it
 * and take the first match, AddCard merges amounts or appends, DeleteCard lowers or removes an
 * entry, and CardSort rebuilds the list grouped by type and ordered by energy. Card_list must be
 * set before any method runs, because the parameterless constructor leaves it null.
 */
using System.Collections.Generic;
using HotFix_Client;
using Newtonsoft.Json.Linq;
using Packet;

namespace HotFix_Common
{

/// <summary>
/// 牌组类
/// </summary>
public class CardInfo
{
    public List<Card> Card_list { get; set; }

    public int Hp { get; set; }

    public JArray card_level_req_list;
    public CardInfo()
    {
        
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="list"></param>
    public CardInfo(List<Card> list)
    {
        Card_list = list;
    }

    /// <summary>
    /// 获取牌根据卡牌ID
    /// </summary>
    /// <param name="card_id"></param>
    /// <returns></returns>
    public Card GetCardById(int card_id)
    {
        // Returns null when no entry has this id.
        Card _card = null;
        for (int i = 0; i < Card_list.Count; i++)
        {
            if (Card_list[i].Card_id == card_id)
            {
                _card = Card_list[i];
                break;
            }
        }
        return _card;
    }

    /// <summary>
    /// 获取牌根据阵营
    /// </summary>
    /// <param name="race"></param>
    /// <returns></returns>
    public List<Card> GetCardByRace(RaceType race)
    {
        List<Card> card_list = new List<Card>();
        for (int i = 0; i < Card_list.Count; i++)
        {
            // Cards whose race is RaceType._Null match any requested race; the result is a new
            // list, empty if nothing matches.
            if (Card_list[i]._base.cardRace == race || Card_list[i]._base.cardRace == RaceType._Null)
            {
                card_list.Add(Card_list[i]);
            }
        }
        return card_list;
    }

    public void LevelUp(int card_id)
    {
        Card _card = GetCardById(card_id);
        if (_card != null)
        {
            _card.Level++;
        }

    }
    /// <summary>
    /// 添加一张卡
    /// </summary>
    /// <param name="card"></param>
    public void AddCard(Card card)
    {
        int card_id = card.Card_id;
        Card _card = GetCardById(card_id);
        if (_card != null)
        {
            // An existing id gets the incoming Amount added and the passed object is not kept,
            // e.g. stored 2 plus incoming 3 gives 5.
            _card.Amount = _card.Amount + card.Amount;
        }
        else
        {
            Card_list.Add(card);
        }
    }

    /// <summary>
    /// 根据卡牌ID删除一定数量的卡片
    /// </summary>
    /// <param name="card_id"></param>
    /// <param name="amount"></param>
    public void DeleteCard(int card_id, int amount)
    {
        Card _card = null;
        for (int i = 0; i < Card_list.Count; i++)
        {
            if (Card_list[i].Card_id == card_id)
            {
                _card = Card_list[i];
                // A larger stored Amount is reduced, while an equal or larger request removes the
                // entry, e.g. Amount 3 less 2 leaves 1, and less 3 or 5 removes the card.
                if (_card.Amount > amount)
                {
                    _card.Amount = _card.Amount - amount;
                }
                else
                {
                    Card_list.Remove(_card);
                }
                break;
            }
        }
    }

    /// <summary>
    /// 给卡牌信息排序：按类型+魔晶石
    /// </summary>
    public void CardSort()
    {

        List<List<Card>> card_all_list = new List<List<Card>>();
        card_all_list.Add(new List<Card>());
        card_all_list.Add(new List<Card>());
        card_all_list.Add(new List<Card>());
        card_all_list.Add(new List<Card>());
        /*先按魔晶石数量升序给卡牌排序*/
        Card_list.Sort((Card x, Card y) =>
        {
            return x._base.cardEnergy - y._base.cardEnergy;
        });
        for (int i = 0; i < Card_list.Count; i++)
        {
            /*分别将筛选出的4个职业归类*/
            Card card = Card_list[i];
            // Types 1 to 4 map to buckets 0 to 3; because the list was sorted first, each bucket
            // stays in ascending energy order.
            int index = (int)card._base.cardType - 1;
            card_all_list[index].Add(card);
        }
        Card_list = new List<Card>();
        /*这是类型按从高到低进行赋值*/
        List<int> index_list = new List<int>() { 0, 2, 1, 3 };
        // Buckets are emitted in the order 0, 2, 1, 3, so types 1, 3, 2 and 4 follow each other;
        // List.Sort is not stable, so equal-energy cards may change relative order.
        for (int i = 0; i < 4; i++)
        {
            /*取出按魔晶石从小到大排好序的各各类型的卡片*/
            List<Card> categaries_card_list = card_all_list[index_list[i]];
            /*将其展开为列表*/
            for (int j = 0; j < categaries_card_list.Count; j++)
            {
                Card_list.Add(categaries_card_list[j]);
            }
        }

    }

}

}
