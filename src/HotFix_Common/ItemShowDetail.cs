namespace HotFix_Common
{

/// <summary>
/// 物品显示-> 按钮内容
/// </summary>
public class ItemShowDetail
{
    /*goods type; 0 table 1 card 2 material 3 pack*/
    public int Type { get; set; }
    /*按钮资源url*/
    public string Url { get; set; }
    /*数量*/
    public int Amount { get; set; }
    /*ID*/
    public int Id { get; set; }
    /*名称*/
    public string Name { get; set; }
    /*描述*/
    public string Desc { get; set; }
    /*框*/
    public string Frame { get; set; }
    /*卡牌职业*/
    public int Class { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    public ItemShowDetail() { }
    /// <summary>
    /// name, url, desc and frame are all strings, so arguments passed in the wrong order still
    /// compile. Type follows the values listed on the property.
    /// </summary>
    public ItemShowDetail(int type, string url, int amount, int id, string name, string desc, string frame,int _class)
    {
        this.Type = type;
        this.Name = name;
        this.Url = url;
        this.Desc = desc;
        this.Class = _class;
        this.Frame = frame;
        this.Amount = amount;
        this.Id = id;
    }
}

}
