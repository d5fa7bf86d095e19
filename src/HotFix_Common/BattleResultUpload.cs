/*
 * Credits quest progress after a battle, choosing which daily and novice counters to bump by room
 * type. QuestProxy is fetched from the PureMVC facade and registered on first use, so the call
 * works even before anything else has created it.
 */
using Packet;
using System.Collections.Generic;
using UnityEngine;
using PureMVC.Patterns;

namespace HotFix_Common
{
    class BattleResultUpload
    {
        public static void Save(int playerId2, int win, int raceId1, int raceId2, RoomType roomType)
        {
            QuestProxy proxy = (QuestProxy)Facade.Instance.RetrieveProxy("QuestProxy");
            if (proxy == null)
            {
                Facade.Instance.RegisterProxy(new QuestProxy());
                proxy = (QuestProxy)Facade.Instance.RetrieveProxy("QuestProxy");
            }
            switch (roomType)
            {
                case RoomType.CAMPAIGN:
                    // The IsComplete flag makes a campaign map count once: later calls for the
                    // same map skip both the log save and the daily counter.
                    if (!UDPManager.Instance.MapInfo.IsComplete)
                    {
                        UDPManager.Instance.MapInfo.IsComplete = true;
                        ((AdventureMapProxy)Facade.Instance.RetrieveProxy("AdventureMapProxy")).LogSave(UDPManager.Instance.MapInfo.Ad_id, win);
                        proxy.updateDaily("4", 1);
                    }
                    break;
                case RoomType.ARENA_BATTLE:
                    if (win == 1)
                    {
                        proxy.updateDaily("1,5,6", 1);
                    }
                    // The saved arena race is an index from 0 to 2 into the novice ids below, and
                    // no saved value means 0. Any other number makes the list lookup throw.
                    string savedRace = XMLManage.Instance.getVal("SELECT_RACE_ARENA");
                    int raceIndex = 0;
                    if (savedRace != null && savedRace != "")
                    {
                        raceIndex = int.Parse(savedRace);
                    }
                    List<string> ids = new List<string>() { "1", "3", "5" };
                    proxy.updateNovice(ids[raceIndex], 1);
                    break;
                // PVE and PVP battles share the same counters.
                case RoomType.PVE_BATTLE:
                case RoomType.PVP_BATTLE:
                    proxy.updateDaily("2", 1);
                    proxy.updateNovice("7", 1);
                    break;
                case RoomType.THREE_BATTLE:
                    proxy.updateDaily("2", 1);
                    proxy.updateNovice("11", 1);
                    break;
                case RoomType.LAB_BATTLE:
                    proxy.updateDaily("2", 1);
                    proxy.updateNovice("9", 1);
                    break;
            }
        }
    }
}
