/// <summary>
/// The shop tab the top bar's currency buttons open (PlayerPrefs "OpenShopSceneType"): gold and
/// stone are on the first tab, the top-up packs on the third.
/// </summary>
public enum rechargeType
{
    RECHARGE_TYPE_GOLD = 1,
    RECHARGE_TYPE_RMB = 3
}
