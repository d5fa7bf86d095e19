using System.Collections.Generic;
using LockStep;
using Packet;

namespace HotFix_Common
{
    /// <summary>
    /// The map a battle is fought on, with the game it starts from. A battle without a map of its
    /// own (a matched game) has an empty one: MapId 0.
    /// </summary>
    public class MapInfo
    {
        public MapCatalog Catalog;
        public int MapId;
        /// <summary>The adventure the map belongs to.</summary>
        public int Ad_id;
        public bool IsAdventure;
        /// <summary>Set once the map's result has been saved, so it counts once.</summary>
        public bool IsComplete;
        public int MapSkin;
        public MapVictoryCondition victory;
        public GameInitPacket gameInitPacket;
        /// <summary>The units that join each side over time (Train and MOUNTAIN maps).</summary>
        public List<MapRespawnList> RespawnList1;
        public List<MapRespawnList> RespawnList2;
        /// <summary>The cards each side is dealt over time (Train and MOUNTAIN maps).</summary>
        public List<MapCardList> CardList1;
        public List<MapCardList> CardList2;
    }

    /// <summary>How a map's battle is won, by its number in the map's data.</summary>
    public class MapVictoryCondition
    {
        public int Type;

        public MapVictoryCondition(int type)
        {
            Type = type;
        }
    }

    /// <summary>Units that join at one time: incTime after the previous group, at time.</summary>
    public class MapRespawnList
    {
        public Fix64 incTime;
        public Fix64 time;
        public List<MapRespawnUnit> List = new List<MapRespawnUnit>();
    }

    /// <summary>One unit of a respawn group.</summary>
    public class MapRespawnUnit
    {
        public int UnitId;
        public int Level;

        public MapRespawnUnit(int unitId, int level)
        {
            UnitId = unitId;
            Level = level;
        }
    }

    /// <summary>Cards dealt at one time: incTime after the previous group, at time.</summary>
    public class MapCardList
    {
        public Fix64 incTime;
        public Fix64 time;
        public List<MapCard> List = new List<MapCard>();
    }

    /// <summary>One dealt card.</summary>
    public class MapCard
    {
        public int CardId;
        public int Level;

        public MapCard(int cardId, int level)
        {
            CardId = cardId;
            Level = level;
        }
    }
}
