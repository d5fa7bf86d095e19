namespace HotFix_Common
{
    /// <summary>The battle mode a lobby screen chose, which the main challenge view enters.</summary>
    public class ChallengeInfo
    {
        public ChallengeType type;
        public Packet.RoomType roomType;

        public ChallengeInfo(ChallengeType type, Packet.RoomType roomType)
        {
            this.type = type;
            this.roomType = roomType;
        }
    }
}
