namespace Packet
{
    /// <summary>
    /// The card kinds as the battle protocol numbers them (the numbers of HotFix_Common.CardType).
    /// </summary>
    public static class CardType
    {
        public const int CARDHERO = 4;
    }
}
