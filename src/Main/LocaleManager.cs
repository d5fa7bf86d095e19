using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The locale tables: Json/locale/&lt;table&gt;-&lt;locale&gt;.json under Assets, each a JSON object of
/// sheets (objects of id to text) or, for a table without sheets, of id to text. The current
/// locale is saved in PlayerPrefs "locale"; the setting "locale" gives the first one.
/// </summary>
public static class LocaleManager
{
    public const string SYSTEM = "system";
    public const string ERROR = "error";
    public const string ACHIEVEMENT = "achievement";
    public const string ADVENTURE_DESC = "adventure_desc";
    public const string ADVENTURE_TITLE = "adventure_title";
    public const string ARENA_LADDER = "arena_ladder";
    public const string FRAME_DESC = "frame_desc";
    public const string HEAD_DESC = "head_desc";
    public const string LOTTERY_BOX_NAME = "lottery_box_name";
    public const string MAIL = "mail";
    public const string QUEST_DAILY_DESC = "quest_daily_desc";
    public const string QUEST_DAILY_NAME = "quest_daily_name";
    public const string QUEST_NOVICE_DESC = "quest_novice_desc";
    public const string REWARD_DESC = "reward_desc";
    public const string REWARD_NAME = "reward_name";
    public const string SHOP_BOX_DESC = "shop_box_desc";
    public const string SHOP_BOX_ITEMS_NAME = "shop_box_items_name";
    public const string SHOP_BOX_NAME = "shop_box_name";

    static readonly string[] Tables =
    {
        SYSTEM, ERROR, ACHIEVEMENT, ADVENTURE_DESC, ADVENTURE_TITLE, ARENA_LADDER, FRAME_DESC, HEAD_DESC,
        LOTTERY_BOX_NAME, MAIL, QUEST_DAILY_DESC, QUEST_DAILY_NAME, QUEST_NOVICE_DESC, REWARD_DESC,
        REWARD_NAME, SHOP_BOX_DESC, SHOP_BOX_ITEMS_NAME, SHOP_BOX_NAME
    };

    /// <summary>The locales, in the same order as their descriptions.</summary>
    public static readonly List<string> Locale = new List<string> { "en-us", "zh-cn", "ar-eg" };
    public static readonly List<string> Locale_Desc = new List<string> { "English", "简体中文", "العربية" };

    public static Action onLocaleChangeDelegate;

    static readonly Dictionary<string, JObject> tables = new Dictionary<string, JObject>();

    public static string GetCurrentLocale()
    {
        string locale = PlayerPrefs.GetString("locale", "");
        return Locale.Contains(locale) ? locale : Settings.Get("locale", Locale[0]);
    }

    /// <summary>The locale as the server takes it.</summary>
    public static string GetCurrentLocaleSuffix()
    {
        return GetCurrentLocale();
    }

    public static int GetCurrentLocaleIndex()
    {
        return Locale.IndexOf(GetCurrentLocale());
    }

    public static string GetCurrentLocaleDesc()
    {
        return GetCurrentLocaleDescByIndex(GetCurrentLocaleIndex());
    }

    public static string GetCurrentLocaleDescByIndex(int index)
    {
        return Locale_Desc[index];
    }

    /// <summary>Loads the current locale's tables.</summary>
    public static void InitLocalJson()
    {
        tables.Clear();
        string locale = GetCurrentLocale();
        foreach (string table in Tables)
        {
            string path = "Json/locale/" + table + "-" + locale + ".json";
            if (System.IO.File.Exists(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", path)))
            {
                tables[table] = JObject.Parse(SimpleLoader.LoadText(path));
            }
        }
    }

    public static void ChangeLocale(string locale)
    {
        PlayerPrefs.SetString("locale", locale);
        InitLocalJson();
        onLocaleChangeDelegate?.Invoke();
    }

    static JToken Find(string table, string sheet, string id)
    {
        if (tables.Count == 0)
        {
            InitLocalJson();
        }
        if (!tables.TryGetValue(table, out JObject t))
        {
            return null;
        }
        JToken scope = sheet == null ? t : t[sheet];
        return scope?[id];
    }

    /// <summary>The text of id in the table's sheet (no sheet: the table's top level); "" when there is none.</summary>
    public static string GetStringById(string table, string sheet, string id)
    {
        JToken value = Find(table, sheet, id);
        return value == null ? "" : value.ToString();
    }

    /// <summary>The texts of an entry that holds a list; null when there is none.</summary>
    public static string[] GetStringsById(string table, string sheet, string id)
    {
        JArray value = Find(table, sheet, id) as JArray;
        return value?.ToObject<string[]>();
    }

    /// <summary>Text set right to left where the locale reads that way; numbers keep their own order.</summary>
    public static string GetRTLSupportText(string text)
    {
        if (GetCurrentLocale() != "ar-eg" || string.IsNullOrEmpty(text))
        {
            return text;
        }
        char[] chars = text.ToCharArray();
        Array.Reverse(chars);
        return Regex.Replace(new string(chars), @"\d+(\.\d+)*", m =>
        {
            char[] digits = m.Value.ToCharArray();
            Array.Reverse(digits);
            return new string(digits);
        });
    }
}
