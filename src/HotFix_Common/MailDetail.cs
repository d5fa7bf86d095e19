/*
 * Reads one mail from an AMF object and turns its JSON content into localized display text. The
 * content holds a text id, a format array and optionally a ladder id. The id selects a string from
 * the MAIL locale table, whose placeholders are then filled from the ladder's localized name or
 * from the format values.
 */
using AMF;
using Newtonsoft.Json.Linq;
using System;

namespace HotFix_Common
{

/// <summary>
/// 邮件信息
/// </summary>
public class MailDetail
{
    /*邮件ID*/
    public int id { get; set; }
    /*提取标识 1为提取*/
    public int get { get; set; }
    /*邮件标题*/
    private string m_title;
    public string title
    {
        get
        {
            return this.m_title;
        }
    }

    public string GetTitle()
    {
        return title;
    }
    /*邮件持续时间*/
    public string stamp { get; set; }
    /*发件人名字*/
    public string sender { get; set; }
    /*奖励信息 JSON字符串*/
    public string reward { get; set; }
    /*邮件内容*/
    public string content
    {
        get
        {
            return this.m_content;
        }
    }

    /*邮件内容*/
    private string m_content;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="obj"></param>
    public MailDetail(AMFObject obj)
    {
        this.id = int.Parse(obj["id"].ToString());
        this.get = int.Parse(obj["get"].ToString());
        this.stamp = obj["stamp"].ToString();
        this.sender = obj["sender"].ToString();
        this.reward = obj["reward"].ToString();
        string content = obj["content"].ToString();
        this.m_title = obj["title"].ToString();
        // Null or empty content leaves m_content null.
        if (null != content && "" != content)
        {
            JObject jsonData = JObject.Parse(content);
            // 获取内容id
            string id = jsonData.Value<string>("id");
            JArray infos = jsonData.Value<JArray>("format");
            this.m_content = LocaleManager.GetStringById(LocaleManager.MAIL,null, id);
            // An empty localized string is kept as it is, and no formatting is tried.
            if (this.m_content != "")
            {
                if (jsonData.ContainsKey("ladder"))
                {
                    int id_ladder = jsonData.Value<int>("ladder");
                    string ladder = LocaleManager.GetStringById(LocaleManager.ARENA_LADDER,null, Convert.ToString(id_ladder));
                    // The ladder case takes precedence over the format array and fills only {0}.
                    this.m_content = string.Format(this.m_content, ladder);
                }
                else
                {
                    if (infos.Count > 0)
                    {
                        // The string array fills placeholders in order, e.g. text {0} beat {1}
                        // with [A, B] becomes A beat B.
                        this.m_content = string.Format(this.m_content, infos.ToObject<string[]>());
                    }
                }
            }
        }
    }
}

}
