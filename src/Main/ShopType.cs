/// <summary>The shop screen's tab to open ("OpenShopSceneType"): 1 the goods on sale, 4 the inn's draws.</summary>
public enum ShopType
{
    Buy = 1,
    Inn = 4
}

/// <summary>The shop catalog of a bought item, the body of SHOP_BUY_SUCCESS.</summary>
public enum SHOP_TYPE
{
    MonthCard = 1
}
