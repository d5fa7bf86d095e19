using System.Collections.Generic;
using Packet;

namespace HotFix_Common
{
    /// <summary>A player of a game as the loading and result panels show it.</summary>
    public class PlayerInfo
    {
        public int PlayerId;
        public string NickName;
        /// <summary>The head id as text.</summary>
        public string Avatar;
        public int Frame;
        public int Race;
        public int Team;
        public int ArenaLadder;
        public int ArenaStars;
        public int ArenaLevel;
        /// <summary>1 for a win, from the game's result.</summary>
        public int Win;
    }

    /// <summary>A finished game's players for the result panels.</summary>
    public class GameResult
    {
        public List<PlayerInfo> Scores = new List<PlayerInfo>();
    }

    /// <summary>Turns a game's PlayerPacket into a PlayerInfo.</summary>
    public static class PlayerPacketToPlayerInfo
    {
        public static PlayerInfo ToPlayerInfo(PlayerPacket packet)
        {
            return new PlayerInfo
            {
                PlayerId = packet.PlayerId,
                NickName = packet.NickName.ToStringUtf8(),
                Avatar = packet.Avatar.ToStringUtf8(),
                Frame = packet.Frame,
                Race = packet.Race,
                Team = packet.Team,
                ArenaLadder = packet.ArenaLadder,
                ArenaStars = packet.ArenaStars,
                ArenaLevel = packet.ArenaLevel
            };
        }
    }
}
