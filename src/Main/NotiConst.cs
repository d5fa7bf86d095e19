/// <summary>Names of the card and troop notifications the card screens listen to.</summary>
public static class NotiConst
{
    public const string GET_TROOP_OK = "GET_TROOP_OK";
    public const string CARD_LEVEL_UP_SUCCESS = "CARD_LEVEL_UP_SUCCESS";
    public const string CARD_FENJIE_SUCCESS = "CARD_FENJIE_SUCCESS";
    public const string CARD_COMPOSE_SUCCESS = "CARD_COMPOSE_SUCCESS";
}
