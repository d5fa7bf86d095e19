/*
 * Reads a room invitation from an AMF object into private fields exposed through read-only
 * properties. It checks that the inviter runs the same app version and formats the invitation for
 * logging. A null object leaves every field at its default, and Check then returns false.
 */
using AMF;

namespace HotFix_Common
{

/**
 * 玩家邀请
 */
public class InviteInfo
{

    // 成员属性
    private string m_strCharName;
    private int m_nLadder;
    private int m_nStars;
    private int m_nRoomId;
    private Packet.RoomType m_nRoomType;
    private string m_strAppVersion;
    private string m_strResVersion;

    // 获取属性
    public string CharName
    {
        get
        {
            return m_strCharName;
        }
    }
    public int Ladder
    {
        get
        {
            return m_nLadder;
        }
    }
    public int Stars
    {
        get
        {
            return m_nStars;
        }
    }
    public int RoomId
    {
        get
        {
            return m_nRoomId;
        }
    }
    public Packet.RoomType roomType
    {
        get
        {
            return m_nRoomType;
        }
    }
    public string AppVersion
    {
        get
        {
            return m_strAppVersion;
        }
    }
    public string ResVersion
    {
        get
        {
            return m_strResVersion;
        }
    }

    // 设置数据
    public InviteInfo(AMFObject data)
    {

        // Name, ladder, stars, room id and room type are required; the two version keys are
        // optional and stay null when absent.
        if (data != null)
        {
            // 保存数据
            m_strCharName = data["char_name"].ToString();
            m_nLadder = int.Parse(data["arena_ladder"].ToString());
            m_nStars = int.Parse(data["arena_stars"].ToString());
            m_nRoomId = int.Parse(data["roomId"].ToString());
            // The number is cast straight to Packet.RoomType, so a number with no named member
            // becomes an unnamed enum value.
            m_nRoomType = (Packet.RoomType)int.Parse(data["roomType"].ToString());
            if (data.ContainsKey("app_version"))
                m_strAppVersion = data["app_version"].ToString();
            if (data.ContainsKey("res_version"))
                m_strResVersion = data["res_version"].ToString();
        }
    }

    public bool Check()
    {
        // Uses an exact, case-sensitive comparison, and res_version plays no part in it.
        if (string.IsNullOrEmpty(m_strAppVersion) || !m_strAppVersion.Equals(VersionConfig.app_version))
        {
            return false;
        }
        return true;
    }
    public override string ToString()
    {
        // Gives text such as Name[5,2] invite @ room id = 7, followed by the two versions, with
        // null versions shown as empty text.
        return m_strCharName + "[" + m_nLadder.ToString() + "," + m_nStars.ToString() + "] invite @ room id = " + m_nRoomId.ToString()
            + ", app_version = " + AppVersion
            + ", res_version: " + ResVersion;
    }
}

}
