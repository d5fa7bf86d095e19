namespace Packet
{
    /// <summary>The room's command and kind, which travel as numbers.</summary>
    public sealed partial class RoomPacket
    {
        public RoomCommand Command
        {
            get { return (RoomCommand)CommandValue; }
            set { CommandValue = (int)value; }
        }

        public RoomType RoomType
        {
            get { return (RoomType)RoomTypeValue; }
            set { RoomTypeValue = (int)value; }
        }
    }

    /// <summary>The game's kind, which travels as a number.</summary>
    public sealed partial class GameInitPacket
    {
        public RoomType GameType
        {
            get { return (RoomType)GameTypeValue; }
            set { GameTypeValue = (int)value; }
        }
    }
}
