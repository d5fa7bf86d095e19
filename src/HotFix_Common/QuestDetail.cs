using AMF;
using Newtonsoft.Json.Linq;

namespace HotFix_Common
{
/// <summary>
/// 处理日常任务信息
/// </summary>
public class QuestDetail
{


    /// <summary>
    /// 任务次数
    /// </summary>
    public int Number { get; set; }
    /// <summary>
    /// 任务要求次数
    /// </summary>
    public int Require { get; set; }

    /// <summary>
    /// Name and Desc are looked up from Id on every access and are not cached.
    /// </summary>
    public string Name { get { return LocaleManager.GetStringById(LocaleManager.QUEST_DAILY_NAME, null, Id.ToString()); } }

    public string GetName()
    {
        return Name;
    }

    public string GetDesc()
    {
        return Desc;
    }

    public string Desc { get { return LocaleManager.GetStringById(LocaleManager.QUEST_DAILY_DESC, null, Id.ToString()); } }

    /// <summary>
    /// 任务图标
    /// </summary>
    public string Icon { get; set; }
    /// <summary>
    /// 任务窗口
    /// </summary>
    public string Window { get; set; }
    /// <summary>
    /// 奖励信息
    /// </summary>
    public string Reward { get; set; }
    /// <summary>
    /// 任务类型
    /// </summary>
    public int Catalog { get; set; }
    /// <summary>
    /// 任务完成标识 1为完成
    /// </summary>
    public int Complete { get; set; }
    /// <summary>
    /// 任务ID
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// 30007 周常任务，0为非周常任务
    /// </summary>
    public string Week { get; set; }
    /// <summary>
    /// 魅力大冲击等级需求
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 任务完成指引跳转窗口
    /// </summary>
    public int W_Style { get; set; }

    public QuestDetail() { }
    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="data"></param>
    /// <param name="number"></param>
    /// <param name="complete"></param>
    public QuestDetail(JArray data,int number,int complete)
    {
        // data is a positional row and needs at least 12 elements. Indexes 1, 3 and 8 are not
        // read. Numeric columns must parse as int.
        this.Id = int.Parse(data[0].ToString());
        this.Number = number;
        this.Require = int.Parse(data[5].ToString());
        this.Icon = data[2].ToString();
        this.Window = data[10].ToString();
        this.Reward = data[7].ToString();
        this.Catalog = int.Parse(data[4].ToString());
        this.Complete = complete;
        // Week is kept as a string, not parsed.
        this.Week = data[11].ToString();
        this.Level = int.Parse(data[6].ToString());
        this.W_Style = int.Parse(data[9].ToString());
    }
}

}
